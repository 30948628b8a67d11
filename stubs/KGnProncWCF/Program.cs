// Stand-in for the application server: starts it on 127.0.0.1:PORT and serves until it is stopped.
using System;
using System.Threading;

namespace KGnProncWCF
{
    public static class Program
    {
        /// <summary>
        /// Arguments: PORT [SECONDS]. SECONDS is the inactivity limit of a session, 600 when not given.
        /// </summary>
        public static void Main(string[] args)
        {
            Servidor servidor = new Servidor(int.Parse(args[0]), args.Length > 1 ? int.Parse(args[1]) : 600);
            servidor.Iniciar();
            Console.WriteLine("KGnProncWCF escuchando en 127.0.0.1:" + servidor.Puerto);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
