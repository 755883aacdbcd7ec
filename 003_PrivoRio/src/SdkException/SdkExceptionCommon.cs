/*
 * Exception carrying only a message; the parameterless constructor passes null.
 */
using System;

namespace PrivoRio.SdkException;

[Serializable]
internal class SdkExceptionCommon(string content) : Exception(content)
{
    public SdkExceptionCommon() : this(null) { }
}
