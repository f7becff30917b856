/*
 * Internal LitJson support types: parser context conditions, exporter and importer delegates in
 * typed and untyped forms, cached member metadata, and a wrapper factory.
 */
using System;
using System.Reflection;

namespace LitJson
{
    internal enum Condition : int
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }

    /// <summary>
    /// The untyped forms take object, so typed delegates can be stored in a single table and cast
    /// back at the call.
    /// </summary>
    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    internal delegate object ImporterFunc(object input);
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        /// <summary>
        /// Tells whether Info is a field or a property, and so which reflection call reads or
        /// writes it.
        /// </summary>
        public bool IsField;
        public Type Type;
    }

    public delegate IJsonWrapper WrapperFactory();
}
