using System;
using System.Runtime.Serialization;

namespace Omron.Cxmw.Modules.Ppp
{
    /// <summary>
    /// PPP service API's exception.
    /// </summary>
    [DataContract]
    public class PppException : System.ApplicationException
    {
        private ErrorInformation error;

        /// <summary>
        /// Initializes a new instance of the <see cref="PppException"/> class with the specified parameters.
        /// </summary>
        /// <param name="subCode">Subcode.</param>
        /// <param name="detail">Detail code.</param>
        /// <param name="message">Message.</param>
        public PppException(uint subCode, uint detail, string message) : base(message)
        {
            error = new ErrorInformation(subCode, detail, message);
            // Every construction also writes a warning to the event-log trace.
            PppLogger.EventLog.TraceWarning(message);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PppException"/> class with the specified parameters.
        /// </summary>
        /// <param name="subCode">Subcode.</param>
        /// <param name="detail">Detail code.</param>
        /// <param name="ex">Inner exception.</param>
        public PppException(uint subCode, uint detail, Exception ex) : base(ex.Message, ex)
        {
            error = new ErrorInformation(subCode, detail,
                "[Message]\n" + ex.Message + "\n\n[Source]\n" + ex.Source + "\n[\nStackTrace]\n" + ex.StackTrace);

            PppLogger.EventLog.TraceWarning("[Message]\n" + ex.Message + "\n\n[Source]\n" + ex.Source + "\n[\nStackTrace]\n" + ex.StackTrace);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PppException"/> class with the specified parameters.
        /// </summary>
        /// <param name="subCode">Subcode.</param>
        /// <param name="detail">Detail code.</param>
        /// <param name="message">Message.</param>
        /// <param name="ex">Inner exception.</param>
        public PppException(uint subCode, uint detail, string message, Exception ex) : base(message, ex)
        {
            // The stored text uses "\n[\nStackTrace]", while the logged text uses
            // "\n\n[StackTrace]".
            error = new ErrorInformation(subCode, detail, message + "\n\n[Message]\n" + ex.Message + "\n\n[Source]\n" + ex.Source + "\n[\nStackTrace]\n" + ex.StackTrace);

            PppLogger.EventLog.TraceWarning(message + "\n\n[Message]\n" + ex.Message + "\n\n[Source]\n" + ex.Source + "\n\n[StackTrace]\n" + ex.StackTrace);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PppException"/> class with the specified parameters.
        /// </summary>
        /// <param name="info">Error information.</param>
        public PppException(ErrorInformation info) : base(info.Message)
        {
            // This constructor writes nothing to the log.
            error = info;
        }

        /// <summary>
        /// Error information.
        /// </summary>
        [DataMember]
        public ErrorInformation ErrorInfo
        {
            get { return error; }
        }
    }

    /// <summary>
    /// Error information.
    /// </summary>
    [DataContract]
    public class ErrorInformation
    {
        private uint mainCode;
        private uint subCode;
        private uint detailCode;
        private string message;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorInformation"/> class with the specified parameters.
        /// </summary>
        /// <param name="subCode">Subcode.</param>
        /// <param name="detailCode">Detail code.</param>
        /// <param name="message">Message.</param>
        public ErrorInformation(uint subCode, uint detailCode, string message)
        {
            // Every error created here gets main code 128; only the setter can change it.
            mainCode = 128;
            this.subCode = subCode;
            this.detailCode = detailCode;
            this.message = message;
        }

        /// <summary>
        /// Major code.
        /// </summary>
        [DataMember]
        public uint MainCode
        {
            get { return mainCode; }
            set { mainCode = value; }
        }

        /// <summary>
        /// Subcode.
        /// </summary>
        [DataMember]
        public uint SubCode
        {
            get { return subCode; }
            set { subCode = value; }
        }

        /// <summary>
        /// DetailCode.
        /// </summary>
        [DataMember]
        public uint DetailCode
        {
            get { return detailCode; }
            set { detailCode = value; }
        }

        /// <summary>
        /// Error message.
        /// </summary>
        [DataMember]
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
    }
}
