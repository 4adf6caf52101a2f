using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace KNmLiqrdBD.Tests
{
    /// <summary>
    /// Runs the application server's stand-in under Mono on a free port of localhost and keeps the
    /// lines it prints. It can be ended and started again on the same port.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly int Puerto;
        readonly List<String> g_lineas = new List<String>();
        Process g_proceso;

        public Servidor()
        {
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Iniciar();
        }

        public void Iniciar()
        {
            String raiz = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(raiz, "KNmLiqrdBD.slnx")))
                raiz = Path.GetDirectoryName(raiz.TrimEnd('/'));
            ProcessStartInfo inicio = new ProcessStartInfo("mono", Path.Combine(raiz, "stubs/KNmLiqrdWCF/bin/Debug/net48/KNmLiqrdWCF.exe") + " " + Puerto);
            inicio.RedirectStandardOutput = true;
            lock (g_lineas)
                g_lineas.Clear();
            g_proceso = Process.Start(inicio);
            g_proceso.OutputDataReceived += (sender, e) => { lock (g_lineas) g_lineas.Add(e.Data); };
            g_proceso.BeginOutputReadLine();
            Esperar("Escuchando en net.tcp://localhost:" + Puerto);
        }

        /// <summary>
        /// Waits until the stand-in has printed a line that starts with texto.
        /// </summary>
        public void Esperar(String texto)
        {
            for (int i = 0; i < 300; i++)
            {
                lock (g_lineas)
                    if (g_lineas.Any(l => l != null && l.StartsWith(texto)))
                        return;
                Thread.Sleep(100);
            }
            throw new TimeoutException("El servidor no imprimió: " + texto);
        }

        public void Detener()
        {
            g_proceso.Kill();
            g_proceso.WaitForExit();
        }

        /// <summary>
        /// Pauses the stand-in, so that it answers no call until it is ended.
        /// </summary>
        public void Pausar()
        {
            Process.Start("kill", new String[] { "-STOP", g_proceso.Id.ToString() }).WaitForExit();
        }

        public void Dispose()
        {
            if (!g_proceso.HasExited)
                Detener();
        }
    }
}
