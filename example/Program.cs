/*
 * Points a KNmLiqrd object at the server and service named in the arguments, logs in with the user
 * argument and stops on any nonzero result; it then uses the same object as a Midas.IAppServer to
 * send one update for Empleados, read every row back and print it, and prints the server's date.
 */
using System;
using KNmLiqrdBD;

namespace Example
{
    /// <summary>
    /// Does the desktop client's part: creates KNmLiqrd, connects, logs in and makes a few calls.
    /// Usage: dotnet run --project example -- HOST:PORT KNmLiqrdWCF USER
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            KNmLiqrd kNmLiqrd = new KNmLiqrd();
            kNmLiqrd.Set_Appserver(args[0], args[1]);

            object datosLogin;
            string txtError;
            int result = kNmLiqrd.ProgramLogin(new object[] { args[2] }, out datosLogin, out txtError);
            Console.WriteLine("Login: " + result + (result == 0 ? "" : " " + txtError));
            if (result != 0)
            {
                kNmLiqrd.Dispose();
                return;
            }

            Midas.IAppServer appServer = kNmLiqrd;
            int errorCount;
            int recsOut;
            object ownerData = null;
            object parametros = DBNull.Value;
            appServer.AS_ApplyUpdates("Empleados", new object[] { 1, args[2] }, 0, out errorCount, ref ownerData);
            object[] registros = (object[])appServer.AS_GetRecords("Empleados", -1, out recsOut, 0, null, ref parametros, ref ownerData);
            Console.WriteLine("Registros de Empleados: " + recsOut);
            // Each returned row is cast to object[] for String.Join, so a row of any other type
            // throws InvalidCastException.
            foreach (object registro in registros)
                Console.WriteLine("  " + String.Join(", ", (object[])registro));

            Console.WriteLine("Fecha del servidor: " + kNmLiqrd.BuscarFechaServidor());
            kNmLiqrd.Dispose();
        }
    }
}
