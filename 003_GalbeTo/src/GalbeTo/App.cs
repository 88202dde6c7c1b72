using EvveVex;
using DrateBex;
using System.Windows;

namespace GalbeTo
{
	/// <summary>
	/// Взаимодействие с логикой для App.xaml
	/// </summary>
	public partial class App : Application
	{
		public App()
		{
			// Both start calls run once when the application object is built, before any window
			// opens.
			AppInfo.StartMany();
			CommonWork.Start();
		}

	}

}
