/*
 * Restricts binary deserialization to an allowed set of types. Each requested type is resolved by
 * name, unwrapped to its innermost array element type, and then accepted only if it is a
 * primitive, a string or one of the constructor's types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

public sealed class AllowedTypesBinder : SerializationBinder
{
	private readonly HashSet<Type> allowedTypes;

	public AllowedTypesBinder(params Type[] allowedTypes)
	{
		this.allowedTypes = new HashSet<Type>(allowedTypes);
	}

	public override Type BindToType(string assemblyName, string typeName)
	{
		Type type = Type.GetType(typeName + ", " + assemblyName, false);
		Type checkedType = type;
		// Arrays are checked by their element type, so int[][] unwraps to int and passes as a
		// primitive, but the original array type is returned.
		while (checkedType != null && checkedType.IsArray)
		{
			checkedType = checkedType.GetElementType();
		}
		// An unresolvable name gives null from Type.GetType with throwOnError false, so it is
		// rejected here.
		if (checkedType == null || !(checkedType.IsPrimitive || checkedType == typeof(string) || this.allowedTypes.Contains(checkedType)))
		{
			throw new SerializationException("Unexpected type in serialized data: " + typeName);
		}
		return type;
	}
}
