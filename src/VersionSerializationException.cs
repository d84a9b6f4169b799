/*
 * Declares an Exception subclass that adds no members beyond the base constructors.
 */
using System;

public class VersionSerializationException : Exception{
    public VersionSerializationException() { }
    public VersionSerializationException(string message) : base(message) { }
    /// <summary>
    /// Wraps an underlying exception, exposed through InnerException.
    /// </summary>
    public VersionSerializationException(string message, Exception inner) : base(message, inner) { }   
}
