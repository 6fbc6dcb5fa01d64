namespace Lordaren.Core.Security;

// Handed to the InfraElevage worker; nothing reads a member of it yet.
public sealed class SystemSettings
{
}
