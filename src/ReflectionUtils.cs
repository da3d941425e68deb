/*
 * Type lookup helpers: interface implementers from the ReflectionType.InterfaceTypes map, and leaf
 * filtering within a set of types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

public static class ReflectionUtils
{
	public static HashSet<Type> GetTypesByInterface(Type interfaceType)
	{
		// An unknown interface gets a new empty set rather than a stored one.
		if (ReflectionType.InterfaceTypes.ContainsKey(interfaceType))
		{
			return ReflectionType.InterfaceTypes[interfaceType];
		}
		return new HashSet<Type> ();
	}

	public static HashSet<Type> FilterLeafNodeTypes(IEnumerable<Type> types, Type interfaceType)
	{
		HashSet<Type> result = new HashSet<Type> (types);
		using (IEnumerator<Type> enumerator = types.GetEnumerator ()) {
			while (enumerator.MoveNext ()) {
				Type type = enumerator.Current;
				// Climbs each type's ancestors, dropping those that are also subtypes of
				// interfaceType, and stops at the first ancestor that is not. Example: with C : B
				// : A, A implementing I, and input {A, B, C}, the result is {C}.
				while (type.BaseType != typeof(object)) {
					type = type.BaseType;
					if (IsSubType (type, interfaceType)) {
						if (result.Contains (type)) {
							result.Remove (type);
						}
					} else {
						break;
					}
				}
			}
		}
		return result;
	}

	public static bool IsSubType(Type source, Type target)
	{
		if (target.IsClass) {
			return source.IsSubclassOf (target);
		}
		if (target.IsInterface) {
			return target.IsAssignableFrom (source);
		}
		return false;
	}
}
