using System;
using IXRARIX.Core.Utility;

namespace IXRARIX.Core.Licensing
{
    /// <summary>
    /// The running product, registered once at start-up before anything asks for it.
    /// </summary>
    public static class Product
    {
        private static ProductInformation smInformation;

        public static ProductInformation Information
        {
            get
            {
                Debugging.AssertObject(smInformation, "Product.Construct has not been called");
                return smInformation;
            }
        }

        public static void Construct(IXRARIXProduct product, string name, int major, string version, DateTime releaseDate, string code)
        {
            smInformation = new ProductInformation(product, name, major, version, releaseDate, code);
        }
    }

    public class ProductInformation
    {
        public ProductInformation(IXRARIXProduct product, string name, int major, string version, DateTime releaseDate, string code)
        {
            Product = product;
            Name = name;
            Major = major;
            Version = version;
            ReleaseDate = releaseDate;
            Code = code;
        }

        public IXRARIXProduct Product { get; }

        public string Name { get; }

        public int Major { get; }

        /// <summary>
        /// The full build number, e.g. "15.00.0000".
        /// </summary>
        public string Version { get; }

        /// <summary>
        /// A licence covers the builds released within its maintenance period.
        /// </summary>
        public DateTime ReleaseDate { get; }

        /// <summary>
        /// The code the licence server knows the product by.
        /// </summary>
        public string Code { get; }

        public string ProductBuild => Name + " " + Version;
    }
}
