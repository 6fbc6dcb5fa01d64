// Stand-in for the GallaTor framework's Serilog extensions.
namespace GallaTor.Logging.Serilog;

using global::Serilog;
using global::Serilog.Configuration;
using global::Serilog.Filters;

public static class SerilogFilters
{
    public static LoggerConfiguration ExcludeLoggerOfType<T>(this LoggerFilterConfiguration filter) =>
        filter.ByExcluding(Matching.FromSource<T>());
}
