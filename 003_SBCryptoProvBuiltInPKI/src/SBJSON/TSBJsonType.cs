/*
 * The kinds of scalar value a JSON item can hold, null included.
 */
namespace SBJSON
{
	public enum TSBJsonType
	{
		jsonNull,
		jsonBoolean,
		jsonNumber,
		jsonString
	}
}
