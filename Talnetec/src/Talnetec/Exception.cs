using System;

namespace Talnetec{
    /// <summary>
    /// Summary description for common Exception
    /// </summary>
    public class Exception : System.Exception{
		/// <summary>
		/// Writes the message to the console when constructed.
		/// </summary>
		public Exception(string message) : base(message){
            System.Console.WriteLine("thrown exception : "+message);
        }
    }
}
