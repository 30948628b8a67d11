// Stand-in for the application server: serves each net.tcp connection of the ServiceWrapper
// client as one session of Servicio, over the .NET Message Framing protocol with the WCF client
// package's binary session encoder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Xml;
using KGnProncBD.ServiceReference;

namespace KGnProncWCF
{
    /// <summary>
    /// Listens on 127.0.0.1. A connection that sends nothing for the inactivity limit is closed,
    /// which ends its session.
    /// </summary>
    public class Servidor
    {
        private const string Namespace = "http://kactus";
        private readonly TcpListener escucha;
        private readonly int segundos;

        /// <summary>
        /// One line per call and per end of a session, the same that the console shows.
        /// </summary>
        public ConcurrentQueue<string> Registro { get; } = new ConcurrentQueue<string>();
        public int Puerto => ((IPEndPoint)escucha.LocalEndpoint).Port;

        public Servidor(int puerto, int segundos)
        {
            escucha = new TcpListener(IPAddress.Loopback, puerto);
            this.segundos = segundos;
        }

        public void Iniciar()
        {
            escucha.Start();
            new Thread(Aceptar) { IsBackground = true }.Start();
        }
        public void Detener()
        {
            escucha.Stop();
        }

        private void Aceptar()
        {
            try
            {
                while (true)
                {
                    TcpClient cliente = escucha.AcceptTcpClient();
                    new Thread(() => Atender(cliente)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Detener closed the listener.
            }
        }

        /// <summary>
        /// Reads the preamble up to its end record and acknowledges it, then answers each sized
        /// envelope until the client's end record, the inactivity limit or a broken connection.
        /// </summary>
        private void Atender(TcpClient cliente)
        {
            Servicio servicio = new Servicio();
            using (cliente)
            {
                cliente.ReceiveTimeout = segundos * 1000;
                NetworkStream red = cliente.GetStream();
                MessageEncoder codificador = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
                BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
                try
                {
                    for (int registro = red.ReadByte(); registro != 0x0C; registro = red.ReadByte())
                    {
                        // Version, mode and encoding records have fixed sizes; the via has its own.
                        red.ReadExactly(new byte[registro == 0x02 ? LeerTamano(red) : registro == 0x00 ? 2 : 1]);
                    }
                    red.WriteByte(0x0B);
                    for (int registro = red.ReadByte(); registro == 0x06; registro = red.ReadByte())
                    {
                        int tamano = LeerTamano(red);
                        byte[] entrada = buffers.TakeBuffer(tamano);
                        red.ReadExactly(entrada, 0, tamano);
                        Message respuesta = Responder(servicio, codificador.ReadMessage(new ArraySegment<byte>(entrada, 0, tamano), buffers));
                        ArraySegment<byte> salida = codificador.WriteMessage(respuesta, int.MaxValue, buffers);
                        red.WriteByte(0x06);
                        EscribirTamano(red, salida.Count);
                        red.Write(salida.Array, salida.Offset, salida.Count);
                        buffers.ReturnBuffer(salida.Array);
                    }
                    red.WriteByte(0x07);
                }
                catch (IOException)
                {
                    // Inactivity limit reached or connection lost.
                }
            }
            Anotar(servicio, "fin de sesión", new object[0]);
        }

        /// <summary>
        /// Calls the contract's operation named by the request's Action with the parameters read
        /// from the body. A fault, or a call before the login, is answered as a SOAP fault.
        /// </summary>
        private Message Responder(Servicio servicio, Message pedido)
        {
            MethodInfo metodo = typeof(IKGnProncWCF).GetMethods().First(m => m.GetCustomAttribute<OperationContractAttribute>().Action == pedido.Headers.Action);
            ParameterInfo[] parametros = metodo.GetParameters();
            object[] argumentos = new object[parametros.Length];
            XmlDictionaryReader lector = pedido.GetReaderAtBodyContents();
            lector.ReadStartElement(metodo.Name, Namespace);
            foreach (ParameterInfo parametro in parametros.Where(p => !p.IsOut))
            {
                argumentos[parametro.Position] = Serializador(parametro.ParameterType, parametro.Name).ReadObject(lector);
            }
            Anotar(servicio, metodo.Name, parametros.Where(p => !p.IsOut).Select(p => argumentos[p.Position]));
            Message respuesta;
            try
            {
                if (servicio.Usuario == null && metodo.Name != nameof(IKGnProncWCF.ProgramLogin))
                {
                    throw new FaultException("La sesión no tiene login");
                }
                object resultado = metodo.Invoke(servicio, argumentos);
                respuesta = Message.CreateMessage(pedido.Version, metodo.GetCustomAttribute<OperationContractAttribute>().ReplyAction, new Cuerpo(metodo, resultado, argumentos));
            }
            catch (Exception ex)
            {
                string motivo = ex is TargetInvocationException ? ex.InnerException.Message : ex.Message;
                respuesta = Message.CreateMessage(pedido.Version, new FaultCode("Sender"), motivo, "http://www.w3.org/2005/08/addressing/soap/fault");
            }
            respuesta.Headers.RelatesTo = pedido.Headers.MessageId;
            return respuesta;
        }

        private static DataContractSerializer Serializador(Type tipo, string nombre)
        {
            return new DataContractSerializer(tipo.IsByRef ? tipo.GetElementType() : tipo, nombre, Namespace, new[] { typeof(object[]) });
        }

        /// <summary>
        /// Writes one line: session number, user, company, operation and arguments.
        /// </summary>
        private void Anotar(Servicio servicio, string operacion, IEnumerable<object> argumentos)
        {
            string linea = servicio.Sesion + " " + servicio.Usuario + " " + servicio.Empresa + " " + operacion + " " + string.Join(" ", argumentos.Select(Texto));
            Registro.Enqueue(linea);
            Console.WriteLine(linea);
        }
        private static string Texto(object valor)
        {
            if (valor is object[] arreglo)
            {
                return "{" + string.Join(",", arreglo.Select(Texto)) + "}";
            }
            return valor == null ? "null" : valor is string ? "\"" + valor + "\"" : Convert.ToString(valor);
        }

        /// <summary>
        /// Sizes are 7 bits a byte, low bits first, the high bit set while more bytes follow.
        /// </summary>
        private static int LeerTamano(Stream red)
        {
            int tamano = 0;
            for (int desplazamiento = 0; ; desplazamiento += 7)
            {
                int octeto = red.ReadByte();
                if (octeto < 0)
                {
                    throw new EndOfStreamException();
                }
                tamano |= (octeto & 0x7F) << desplazamiento;
                if (octeto < 0x80)
                {
                    return tamano;
                }
            }
        }
        private static void EscribirTamano(Stream red, int tamano)
        {
            for (; tamano >= 0x80; tamano >>= 7)
            {
                red.WriteByte((byte)(tamano | 0x80));
            }
            red.WriteByte((byte)tamano);
        }

        /// <summary>
        /// Body of a reply: {operation}Response holding {operation}Result, unless void, then each
        /// out and ref parameter in declared order.
        /// </summary>
        private class Cuerpo : BodyWriter
        {
            private readonly MethodInfo metodo;
            private readonly object resultado;
            private readonly object[] argumentos;

            public Cuerpo(MethodInfo metodo, object resultado, object[] argumentos) : base(true)
            {
                this.metodo = metodo;
                this.resultado = resultado;
                this.argumentos = argumentos;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter escritor)
            {
                escritor.WriteStartElement(metodo.Name + "Response", Namespace);
                if (metodo.ReturnType != typeof(void))
                {
                    Serializador(metodo.ReturnType, metodo.Name + "Result").WriteObject(escritor, resultado);
                }
                foreach (ParameterInfo parametro in metodo.GetParameters().Where(p => p.ParameterType.IsByRef))
                {
                    Serializador(parametro.ParameterType, parametro.Name).WriteObject(escritor, argumentos[parametro.Position]);
                }
                escritor.WriteEndElement();
            }
        }
    }
}
