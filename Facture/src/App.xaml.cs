/*
 * Displays a startup splash image when the WPF application is constructed.
 */
using System;
using System.Windows;

namespace Facture_
{
	/// <summary>
	/// Logique d'interaction pour App.xaml
	/// </summary>
	public partial class App : Application
	{
		public App()
		{
			SplashScreen splashScreen = new SplashScreen("Resources\\demarragef13.png");
			// Passing false stops automatic closing, so only the five-second fade-out below
			// removes it.
			splashScreen.Show(false);
			splashScreen.Close(TimeSpan.FromSeconds(5));
		}
	}
}
