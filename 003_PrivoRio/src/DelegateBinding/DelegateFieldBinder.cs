/*
 * Fills every public static field of a type, found by TypeDef row number, with a delegate of that
 * same type. The delegate points to the method whose MethodDef row number equals the field's row
 * number, and both are resolved through the manifest module.
 */
using System;
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]
namespace DelegateBinding
{
	internal class DelegateFieldBinder
	{
		internal delegate void ObjectHandler(object o);

		internal static Module manifestModule;

		static DelegateFieldBinder()
		{
			manifestModule = typeof(DelegateFieldBinder).Assembly.ManifestModule;
		}

		internal static void BindDelegateFields(int typeToken)
		{
			Type type = manifestModule.ResolveType((0x2000000 + typeToken));
			foreach (var fieldInfo in type.GetFields())
			{
				MethodInfo methodInfo = (MethodInfo)manifestModule.ResolveMethod(fieldInfo.MetadataToken + 0x6000000);
				fieldInfo.SetValue(null, Delegate.CreateDelegate(type, methodInfo));
			}
		}
	}
}
