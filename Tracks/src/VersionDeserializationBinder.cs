/*
 * A BinaryFormatter binder that drops the assembly name stored in the stream and resolves each
 * type name against the executing assembly, so streams written under another assembly identity map
 * onto these types.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
 
public sealed class VersionDeserializationBinder : SerializationBinder 
{ 
    public override Type BindToType( string assemblyName, string typeName )
    { 
        if(!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName)) 
		{ 
            assemblyName = Assembly.GetExecutingAssembly().FullName; 
            // Type.GetType gives null when the name does not resolve, and that null is returned as
            // is.
            Type typeToDeserialize = Type.GetType( String.Format( "{0}, {1}", typeName,  assemblyName )); 
            return typeToDeserialize;
        }
        // If either name is empty, null is returned, which leaves the binding to the formatter's
        // default.
        return null; 
    }
}
