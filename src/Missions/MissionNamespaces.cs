// Namespaces that mission and map scripts import. None of their names is used by these scripts,
// so each holds only a placeholder.

namespace IntegratedAuthoringTool
{
	internal static class MissionsNamespacePlaceholder
	{
	}
}

namespace MissionConfigs
{
	internal static class MissionsNamespacePlaceholder
	{
	}
}

namespace GameServerEntities
{
	internal static class MissionsNamespacePlaceholder
	{
	}
}

namespace PQSclient
{
	internal static class MissionsNamespacePlaceholder
	{
	}
}

namespace levelLauncher
{
	internal static class MissionsNamespacePlaceholder
	{
	}
}

namespace SelvoTra
{
	internal static class MissionsNamespacePlaceholder
	{
	}
}

namespace PlayerData
{
	internal static class MissionsNamespacePlaceholder
	{
	}
}

namespace OscarData
{
	internal static class MissionsNamespacePlaceholder
	{
	}
}
