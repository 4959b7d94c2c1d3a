using System;

namespace Talnetec{
    /// <summary>
    /// Summary description for common Exception
    /// </summary>
    public class Exception : System.Exception{
		/// <summary>
		/// Writes the message to the console when constructed; the message is not passed to the
		/// base exception.
		/// </summary>
		public Exception(string message){
            System.Console.WriteLine("thrown exception : "+message);
        }
    }
}
