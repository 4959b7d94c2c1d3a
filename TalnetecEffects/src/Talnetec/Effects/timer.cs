/*
 * Each Draw stores the time elapsed since this Timer was constructed under "timer" in the given
 * table and returns that same table.
 */
using System;
using System.Collections;

namespace Talnetec.Effects {
	using Console = System.Console;
	public class Timer : Effect {
		
		System.DateTime time = System.DateTime.Now;
		public Timer() {
			Console.WriteLine ("init of timer called");
		}
		~Timer() {
			Console.WriteLine ("deinit called of Timer");
		}
		public Hashtable Draw (Hashtable parameters) {
			// Ticks are 100 ns, so 1.0e-7 yields seconds; start minus now makes the value
			// negative, e.g. -2.0 two seconds after construction.
			parameters ["timer"] = (time.Ticks - System.DateTime.Now.Ticks) * 1.0e-7;
			return parameters;
		}
	}
}
