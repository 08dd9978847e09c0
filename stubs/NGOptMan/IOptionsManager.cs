// Stand-in for the interop assembly of the host program's options manager, a COM server that
// can't be had here. Where the server is missing, App keeps both paths from the settings.
namespace NGOptMan
{
    public interface IOptionsManager
    {
        string GetOption(string name, string defaultValue);
    }
}
