using System;
namespace Talnetec
{
	public class Console
	{
		public class WroteEventArgs
		{
			public string Wrote;
			
			public WroteEventArgs(string output)
			{
				this.Wrote = output;
			}
		}
		
		public delegate void WroteEventHandler
			(object sender,WroteEventArgs e);
		
		private WroteEventHandler instanceHandlers;
		private static WroteEventHandler sharedHandlers;
		private string name;
		private static int Count=0;
		
		public Console()
		{
			// printToConsole is held once, however many parameterless instances are made.
			sharedHandlers -= new WroteEventHandler(printToConsole);
			sharedHandlers += new WroteEventHandler(printToConsole);
			Count++;
			this.name = "console #"+Count;

		}
		
		public Console(string name)
		{
			this.name = name;
		}
		
		~Console()
		{
			Count--;
		}

		public event WroteEventHandler WroteEvent
		{
			add {instanceHandlers += value;}
			remove {instanceHandlers -= value;}
		}


		public static event WroteEventHandler GeneralWroteEvent
		{
			add {sharedHandlers += value;}
			remove {sharedHandlers -= value;}
		}

		public void Write(string s)
		{
			this.Wrote(s);
		}


		public void WriteLine(string s)
		{
			this.Wrote(s);
		}

		public static void printToConsole
			(object sender,WroteEventArgs e)
		{
		}

		public void Wrote(string s)
		{
			WroteEventArgs e = new WroteEventArgs(s);
			// Copying the shared and this console's delegates to a local keeps the null check and the
			// call on the same list if a handler is removed meanwhile. Subscribers always receive a
			// null sender.
			WroteEventHandler handlers = sharedHandlers + instanceHandlers;
			if (handlers != null)
				handlers(null,e);
		}
	}
}
