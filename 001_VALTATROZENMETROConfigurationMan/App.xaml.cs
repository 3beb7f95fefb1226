#pragma warning disable CS1591
namespace Logiciel_ZENMETRO_IHM
{
	using System.Windows;
	using System.Windows.Automation;

    public partial class App : Application
    {
    }
}
#pragma warning restore CS1591
