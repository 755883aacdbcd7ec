using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace WebSocketsCmd.Properties
{
	[CompilerGenerated]
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return defaultInstance;
			}
		}
	}
}
