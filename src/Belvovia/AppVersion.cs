namespace Belvovia
{
	// Version of the save data: the local saves live in "Ver_" + VER and the cloud save carries it.
	public static class AppVersion
	{
		public const int VER = 1;
	}
}
