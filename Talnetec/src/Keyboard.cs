/*
 * Relays key characters to listeners: KeyPressed hands a char to CallKeyEventHandler, which raises
 * the static KeyDown event with a null sender and the char wrapped in KeyEventArgs.
 */
using Tao.OpenGl;

public class KeyBoard {
	public delegate void KeyEventHandler (object sender, KeyEventArgs e);
	
	public class KeyEventArgs
	{
		public char	Key;
		public KeyEventArgs (char Key)
		{
			this.Key = Key;
		}
	}
	

 	public static event KeyEventHandler KeyDown;
 	public static void CallKeyEventHandler(char c)
 	{
 		// With no subscribers the key is simply dropped.
 		if (KeyDown != null)
 		{
 			KeyDown(null, new KeyEventArgs(c));
 		}
 	}
 	public static void KeyPressed(char k)
 	{
 		CallKeyEventHandler(k);
 	}
}
