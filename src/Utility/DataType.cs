/*
 * Tags the primitive value kinds and string; members take implicit values from 0 (TYPE_CHAR) to 10
 * (TYPE_STRING).
 */
namespace Utility
{
	public enum DataType
	{
        TYPE_CHAR,
        TYPE_BYTE,
        TYPE_SHORT,
        TYPE_USHORT,
        TYPE_INT,
        TYPE_UINT,
        TYPE_LONG,
        TYPE_ULONG,
        TYPE_FLOAT,
        TYPE_DOUBLE,
        TYPE_STRING
	}; // end enum DataType
}
