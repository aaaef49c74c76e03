/*
 * Converts class-typed values to byte arrays and back.
 */
namespace QuaraRix.Shared.API.IO.Serialization
{
	public interface ISerializer
	{
		T Deserialize<T>(byte[] data) where T : class;

		byte[] Serialize<T>(T value) where T : class;
	}
}
