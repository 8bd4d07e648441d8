/*
 * Attribute that declares the link a driver uses by default: the link class, plus either network
 * or serial settings. The timeout defaults to 500 ms and sharing is allowed unless set otherwise.
 * CommPara turns these settings into a single parameter object that matches the link class.
 */
using System;
using System.IO.Ports;
using SCADA.Comm;
using SCADA.Drive;

namespace SCADA.Attr
{
    public class DefaultCommWayAttribute : Attribute
    {
        /// <summary>
        /// Cache for CommPara; once it is built, later changes to the settings properties are not
        /// reflected in it.
        /// </summary>
        private object _commPar;
        public int TimeOut { get; set; } = 500;

        public bool CanShare { get; set; } = true;

        public DefaultCommWayAttribute(Type commType)
        {
            CommType = commType;
        }   

        public string IPAddress { get; set; }

        public int Port { get; set; }

        public string PortName { get; set; }

        public int BaudRate { get; set; }

        public Parity Parity { get; set; }

        public int DataBits { get; set; }

        public StopBits StopBits { get; set; }

        public int MinInterval { get; set; }  //最小访问允许最小间隔()

        public Type CommType { get; private set; }

        public object CommPara
        {
            get
            {
                if (_commPar == null)
                {
                    // A CommType that derives from BaseSocketComm gets a TCPModel with address and
                    // port. Every other type gets a SerialModel, so any serial setting left unset
                    // stays at its default, for example BaudRate 0 or PortName null.
                    if (typeof(BaseSocketComm).IsAssignableFrom(CommType))
                    {
                        _commPar = new TCPModel
                        {
                            IPAddress = IPAddress,
                            Port = Port,
                            TimeOut = TimeOut,
                            MinInterval = MinInterval
                        };
                    }
                    else
                    {
                        _commPar = new SerialModel
                        {
                            PortName = PortName,
                            BaudRate = BaudRate,
                            Parity = Parity,
                            StopBits = StopBits,
                            DataBits = DataBits,
                            TimeOut = TimeOut,
                            MinInterval = MinInterval
                        };
                    }                   
                }
                return _commPar;
            }
        }
    }
}
