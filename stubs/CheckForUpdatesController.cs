// Stand-in for the vendor's update service: it only keeps the registry root it is given.
namespace TELTATRO.CheckForUpdatesKit
{
  public class CheckForUpdatesController
  {
    public CheckForUpdatesController(string registryRoot)
    {
      RegistryRoot = registryRoot;
    }

    public string RegistryRoot { get; private set; }
  }
}
