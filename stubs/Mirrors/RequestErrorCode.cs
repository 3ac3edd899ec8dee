// Stands in for the backend client's shared error codes (Chuzzle.Integration.Common).
namespace Chuzzle.Integration.Common
{
	public enum RequestErrorCode
	{
		None,
		NoNetwork
	}
}
