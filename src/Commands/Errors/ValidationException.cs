/*
 * Holds coded validation errors and a ValidationException that carries them. The exception builds
 * its Message from the stored errors, one "Code - Message" line per error, each line ended by a
 * newline. When the array is empty, Message is a fixed fallback text.
 */
using System;
using System.Linq;
using System.Text;

namespace dormeLio.SAT.Updater.Manual.Commands.Errors
{
    public class Error
    {
        public String Code { get; set; }
        public String Message { get; set; }

        public Error() { }
        public Error(String code, String message)
        {
            Code = code;
            Message = message;
        }

        public override string ToString()
        {
            // Example: new Error("E1", "Falha").ToString() gives "E1 - Falha". A null Code or
            // Message is formatted as empty text.
            return String.Format("{0} - {1}"
                , Code
                , Message);
        }
    }

    public class ValidationException : Exception
    {
        public ValidationException(params Error[] errors)
        {
            this.Errors = errors;
        }

        public Error[] Errors { get; private set; }

        public override String Message
        {
            get
            {
                StringBuilder messageLog = new StringBuilder();

                // Calling the constructor with no arguments yields an empty params array, so
                // Message returns the fallback text rather than an empty string.
                if (this.Errors.Length > 0)
                {
                    foreach (var error in this.Errors)
                    {
                        messageLog.Append(error.Code);
                        messageLog.Append(" - ");
                        messageLog.AppendLine(error.Message);
                    }
                }
                else
                {
                    messageLog.Append("No validation error logged");
                }

                return messageLog.ToString();
            }
        }
    }
}
