/*
 * Contact postal address as separate string parts plus ExtendedData. Like other contact
 * properties, it is cloneable and carries an int-id key.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IAddressProperty : INamedProperty, IContactProperty, ICloneable, IIntIdKeyDataItem, IDataItem
    {
        string Country { get; set; }
        string Province { get; set; }
        string City { get; set; }
        string Street { get; set; }
        string Address { get; set; }
        string PostalCode { get; set; }
        string POBox { get; set; }
        string ExtendedData { get; set; }
    }
}
