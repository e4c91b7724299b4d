// Stand-in for the server the client talks to: an in-memory store seeded from ServerData.txt
// (drivings with their addresses, and contacts, the first being the logged-in user).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.ServerCluster.Property
{
    public class PostAddress
    {
        /// <summary>
        /// The earlier name of Street1, the street line.
        /// </summary>
        public string Street { get { return Street1; } set { Street1 = value; } }
        public string Additional { get; set; }
        public string Street1 { get; set; }
        public string Street2 { get; set; }
        public string Street3 { get; set; }
        public string Street4 { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public string Label { get; set; }

        public PostAddress Copy() { return (PostAddress)MemberwiseClone(); }

        /// <summary>
        /// The non-empty parts on one line.
        /// </summary>
        public override string ToString()
        {
            string streetParts = string.Join(" ", new[] { Street1, Street2, Street3, Street4 }.Where(NotBlank));
            return string.Join(", ", new[] { streetParts, Additional, City, Province, PostalCode, Country }.Where(NotBlank));
        }

        private static bool NotBlank(string part) { return !string.IsNullOrWhiteSpace(part); }
    }

    public class ContactItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public PostAddress PostAddress { get; set; }
        public override string ToString() { return Name; }
    }

    public class Driving
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}

namespace PELDEBEX.Client.Access.Proxy
{
    public interface IClientImpl
    {
        IPostAddressDB PostAddressDB { get; }
    }

    public interface IPostAddressDB
    {
        IList<PostAddress> ReadAll(object entity);
    }

    public static class ServerProvider
    {
        public static ClientImpl Server { get; } = ClientImpl.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData.txt"));
    }

    /// <summary>
    /// The server's data, held in memory.
    /// </summary>
    public class ClientImpl : IClientImpl, IPostAddressDB
    {
        public List<Driving> Drivings { get; } = new List<Driving>();
        public List<ContactItem> Contacts { get; } = new List<ContactItem>();
        public Dictionary<string, List<PostAddress>> Addresses { get; } = new Dictionary<string, List<PostAddress>>();

        public IPostAddressDB PostAddressDB { get { return this; } }

        /// <summary>
        /// Copies of the entity's addresses; an entity the server does not hold fails the call.
        /// </summary>
        public IList<PostAddress> ReadAll(object entity)
        {
            if (!(entity is string id) || !Addresses.TryGetValue(id, out var addresses))
                throw new InvalidOperationException("The server holds no entity " + entity);
            return addresses.Select(address => address.Copy()).ToList();
        }

        /// <summary>
        /// Reads lines of kind|id|name|street|city|province|postal code|country.
        /// </summary>
        public static ClientImpl Load(string path)
        {
            var server = new ClientImpl();
            foreach (string line in File.ReadAllLines(path).Where(l => l.Trim().Length != 0 && !l.StartsWith("#")))
            {
                string[] f = line.Split('|');
                var address = new PostAddress { Street = f[3], City = f[4], Province = f[5], PostalCode = f[6], Country = f[7] };
                if (f[0] == "contact")
                {
                    server.Contacts.Add(new ContactItem { Id = f[1], Name = f[2], PostAddress = address });
                    continue;
                }
                if (!server.Addresses.ContainsKey(f[1]))
                {
                    server.Drivings.Add(new Driving { Id = f[1], Name = f[2] });
                    server.Addresses[f[1]] = new List<PostAddress>();
                }
                server.Addresses[f[1]].Add(address);
            }
            return server;
        }
    }
}

namespace PELDEBEX.Client.Access.Cache.Shared
{
    public static class ContactDB
    {
        public static ContactItem ContactFromContactId(string contactId)
        {
            ContactItem contact = ServerProvider.Server.Contacts.First(c => c.Id == contactId);
            return new ContactItem { Id = contact.Id, Name = contact.Name, PostAddress = contact.PostAddress?.Copy() };
        }
    }

    public class UserPublicInfo
    {
        /// <summary>
        /// The user's address as text: additional|street1|street2|street3|street4|city|province|postal code|country.
        /// </summary>
        public string PostAddress { get; set; }
    }

    public static class UserDB
    {
        public static UserPublicInfo CurrentUserPublicInfo()
        {
            PostAddress a = ContactDB.ContactFromContactId(Global.Global.LoginContactId).PostAddress;
            return new UserPublicInfo
            {
                PostAddress = a == null ? null : string.Join("|", a.Additional, a.Street1, a.Street2, a.Street3, a.Street4, a.City, a.Province, a.PostalCode, a.Country)
            };
        }
    }
}
