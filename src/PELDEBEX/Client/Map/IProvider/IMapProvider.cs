using System.Windows.Forms;

namespace PELDEBEX.Client.Map.IProvider
{
	/// <summary>
	/// A map that the module shows: markers, centre, route and traffic.
	/// </summary>
	public interface IMapProvider
	{
		/// <summary>
		/// Name of the map, shown while it loads.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// The control that shows the map.
		/// </summary>
		Control Ctrl { get; }

		/// <summary>
		/// True once the map is ready to take markers.
		/// </summary>
		bool IsMapLoaded { get; }

		void ShowTraffic();

		/// <returns>true when the map took the location as a marker.</returns>
		bool AddLocation(Location location);

		void CenterLocation(Location location);

		void RemoveLocation(int index);

		/// <returns>true when a marker with the location's address was removed.</returns>
		bool RemoveLocation(Location location);

		/// <returns>false when the marker at index cannot move up.</returns>
		bool MoveUp(int index);

		/// <returns>false when the marker at index cannot move down.</returns>
		bool MoveDown(int index);

		void ShowRoute(Location[] locations);

		void ClearRoute();

		void Print();

		void Close();
	}
}
