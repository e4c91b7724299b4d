using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Map.IProvider
{
	/// <summary>
	/// A place on the map: a post address, or a typed address text.
	/// </summary>
	public class Location
	{
		private readonly PostAddress m_postAddress;

		public Location(PostAddress postAddress)
		{
			m_postAddress = postAddress;
			Label = postAddress.Label;
		}

		/// <summary>
		/// A typed address: the text becomes the street of the address.
		/// </summary>
		public Location(string address)
			: this(new PostAddress { Street = address })
		{
		}

		/// <summary>
		/// The address on one line.
		/// </summary>
		public string Address
		{
			get { return m_postAddress.ToString(); }
		}

		/// <summary>
		/// Text shown with the marker.
		/// </summary>
		public string Label { get; set; }

		public string Street { get { return m_postAddress.Street; } }
		public string Street1 { get { return m_postAddress.Street1; } }
		public string Street2 { get { return m_postAddress.Street2; } }
		public string Street3 { get { return m_postAddress.Street3; } }
		public string Street4 { get { return m_postAddress.Street4; } }
		public string Additional { get { return m_postAddress.Additional; } }
		public string City { get { return m_postAddress.City; } }
		public string Province { get { return m_postAddress.Province; } }
		public string PostalCode { get { return m_postAddress.PostalCode; } }
		public string Country { get { return m_postAddress.Country; } }
	}
}
