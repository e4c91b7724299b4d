using PELDEBEX.Client.Config;
using PELDEBEX.Client.Map.GoogleMap;
using PELDEBEX.Client.Map.VirtualEarth;

namespace PELDEBEX.Client.Map.IProvider
{
	/// <summary>
	/// Construct instance of selected provider.
	/// </summary>
	public class ProviderFactory
	{
		/// <summary>
		/// Generates provider of specified type.
		/// </summary>
		/// <returns>Reference to provider.</returns>
		public static IMapProvider SelectedProvider
		{
			get
			{
                // Chooses the provider from configuration and makes a new instance on every read.
                switch (Config.Map.Provider)
				{
                    case Config.Map.ProviderType.GoogleMap:
                        return new GoogleMap.Provider();
                    case Config.Map.ProviderType.VirtualEarth:
						return new VirtualEarth.Provider();
					default:
						// Unknown provider types give null, which callers must check before
						// building a ctrlMapPanel.
						return null;
				}
			}
		}
	}
}
