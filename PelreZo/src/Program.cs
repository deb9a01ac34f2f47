using System;

namespace PelreZo
{
	/// <summary>
	/// The main class.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Disposing the game releases the graphics device and content when Run returns.
			using ( PelreZo game = new PelreZo() )
			{
				game.Run();
			}
		}
	}
}
