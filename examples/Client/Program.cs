// Does what a COM caller of KGnKload does: mono Client.exe HOST PORT USER PASSWORD "STATEMENT"
using System;
using System.Text;
using KGnKloadBD;

namespace Client
{
    class Program
    {
        /// <summary>
        /// Formats a returned value for the console. An object array is joined with ", ", so {
        /// "ana", "S1" } prints as "ana, S1". Anything else goes through Convert.ToString, which
        /// turns null into "".
        /// </summary>
        static string Texto(object valor)
        {
            return valor is object[] ? string.Join(", ", (object[])valor) : Convert.ToString(valor);
        }

        static void Main(string[] args)
        {
            using (KGnKload kgnkload = new KGnKload())
            {
                // The host comes from args[0] and the port from args[1], both as strings. With
                // fewer than five arguments, an index throws partway through the run.
                kgnkload.Set_Appserver(args[0], args[1]);
                object salida;
                string error;
                // User and password go in one object array. Only when the code is 0 is salida
                // printed; otherwise error carries the reason and the client stops.
                int codigo = kgnkload.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
                Console.WriteLine("ProgramLogin: " + codigo + " " + (codigo == 0 ? Texto(salida) : error));
                if (codigo != 0)
                    return;

                kgnkload.AsignaEmpresa(new object[] { "EMPRESA01" });
                codigo = kgnkload.Generic(new object[] { "consulta", 7 }, out salida);
                Console.WriteLine("Generic: " + codigo + " " + Texto(salida));
                Console.WriteLine("BuscarFechaServidor: " + kgnkload.BuscarFechaServidor());
                codigo = kgnkload.EjecutarSQL(new object[] { args[4] }, out salida, out error);
                Console.WriteLine("EjecutarSQL: " + codigo + " " + (codigo == 0 ? Texto(salida) : error));

                // propietario is passed by ref to both data calls, so whatever the first call
                // leaves in it goes into the second.
                object propietario = null, parametros = null;
                int errores, registros;
                // The statement's text, UTF-8 encoded, is sent as the delta of provider
                // "proveedor". The next call reads that provider's packet back and decodes it the
                // same way, which throws unless the server returns a byte array.
                kgnkload.AS_ApplyUpdates("proveedor", Encoding.UTF8.GetBytes(args[4]), 0, out errores, ref propietario);
                Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");
                byte[] paquete = (byte[])kgnkload.AS_GetRecords("proveedor", -1, out registros, 0, null, ref parametros, ref propietario);
                Console.WriteLine("AS_GetRecords: " + registros + " bytes: " + Encoding.UTF8.GetString(paquete));
            }
        }
    }
}
