/*
 * Hands out the client's map provider, always the GoogleMap implementation.
 */
namespace PELDEBEX.Client.Map.Main
{
    public class ProviderFactory
    {
        public static IProvider.IMapProvider SelectedProvider
        {
            get
            {
                // Each read builds a new instance, so two reads return distinct objects.
                return new GoogleMap.Provider();
            }
        }
    }
}
