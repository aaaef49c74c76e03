/*
 * Replaceable serializer factory that defaults to JSON; readers and writers call it once, when
 * they are constructed.
 */
namespace QuaraRix.Shared.API.IO.Serialization
{
	public static class ExtensibilityPoint
	{
		public delegate ISerializer CreateSerializerDelegate();
		public static CreateSerializerDelegate CreateSerializer = delegate { return new JsonFormatterSerializer(); };
}
}
