#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("BonusTrack.Resource", IsApplication=true)]

namespace BonusTrack
{
	public partial class Resource
	{
		public partial class Drawable
		{
			public const int ic_info_empty = 2130837504;
			public const int ic_info_not_found = 2130837505;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			public const int btnShareBiography = 2131034112;
			public const int btnWebsiteBiography = 2131034113;
			public const int imgBiography = 2131034114;
			public const int imgInfo = 2131034115;
			public const int prgInfo = 2131034116;
			public const int scrInfo = 2131034117;
			public const int txtBiography = 2131034118;
			public const int txtInfo = 2131034119;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			public const int main_biography = 2130903040;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class String
		{
			public const int app_name = 2130968576;
			public const int info_holding = 2130968577;
			public const int info_not_found = 2130968578;
			public const int info_searching = 2130968579;
			public const int pref_biography_finder = 2130968580;
			public const int pref_biography_finder_default = 2130968581;
			public const int pref_lyrics_finder = 2130968582;
			public const int pref_lyrics_finder_default = 2130968583;
			public const int scrobbler_biography = 2130968584;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
		
		public partial class Style
		{
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
