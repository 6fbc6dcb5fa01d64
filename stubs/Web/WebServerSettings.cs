// Stand-in for the GallaTor framework's WebServerSettings.
namespace GallaTor.Web;

public sealed class WebServerSettings
{
    public bool RedirectToHttps { get; set; }
}
