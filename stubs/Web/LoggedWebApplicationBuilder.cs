// Stand-in for the GallaTor framework's LoggedWebApplicationBuilder.
namespace GallaTor.Web.Hosting;

public sealed class LoggedWebApplicationBuilder(WebApplicationBuilder applicationBuilder, ILoggerFactory loggerFactory)
{
    public WebApplicationBuilder ApplicationBuilder { get; } = applicationBuilder;

    public ILoggerFactory LoggerFactory { get; } = loggerFactory;
}
