// Stand-in for the GallaTor framework's assembly scanning.
namespace GallaTor;

using System.Reflection;

internal static class Assemblies
{
    public static Assembly[] Matching(string[] patterns) =>
        patterns.SelectMany(pattern => Directory.GetFiles(AppContext.BaseDirectory, pattern))
            .Select(Assembly.LoadFrom)
            .ToArray();
}
