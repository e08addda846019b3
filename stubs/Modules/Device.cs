// Stand-in for the device module: a USB device made from its hardware key and product name.
namespace Omron.Cxmw.Modules.Device
{
    public interface IDevice
    {
        string HardwareKey { get; }
    }

    public interface IUsbDevice
    {
        UsbProduct GetProduct();
    }

    /// <summary>
    /// The product that a USB device reports.
    /// </summary>
    public class UsbProduct
    {
        private string name;

        public UsbProduct(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }

    /// <summary>
    /// A USB device.
    /// </summary>
    public class UsbDevice : IDevice, IUsbDevice
    {
        private string hardwareKey;
        private UsbProduct product;

        public UsbDevice(string hardwareKey, string productName)
        {
            this.hardwareKey = hardwareKey;
            this.product = new UsbProduct(productName);
        }

        public string HardwareKey
        {
            get { return hardwareKey; }
        }

        public UsbProduct GetProduct()
        {
            return product;
        }
    }
}
