using System;
using System.Reflection;

namespace C1.Util.Licensing
{
	/// <summary>
	/// LicenseProvider's attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	class C1ProductInfoAttribute : Attribute
	{
		private string _productCode;
		private string _productGUID;

		/// <summary>
		/// C1ProductInfoAttribute constructor
		/// </summary>
		/// <param name="productCode">productCode</param>
		/// <param name="productGUID">productGUID</param>
		public C1ProductInfoAttribute(string productCode, string productGUID)
		{
			_productCode = productCode;
			_productGUID = productGUID;
		}

		/// <summary>
		/// ProductCode property
		/// </summary>
		public string ProductCode
		{
			get { return _productCode; }
		}

		/// <summary>
		/// ProductGUID property
		/// </summary>
		public string ProductGUID
		{
			get { return _productGUID; }
		}

		/// <summary>
		/// GetProductInfoAttributes function returns C1ProductInfoAttribute for Current Assemblies
		/// </summary>
		/// <returns>returns C1ProductInfoAttribute for Current Assemblies</returns>
		public static C1ProductInfoAttribute[] GetProductInfoAttributes()
		{
			// Only attributes applied to the assembly holding this code are returned, not those on
			// classes. An assembly may carry several, one per product code, since AllowMultiple is
			// set.
			return Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(C1ProductInfoAttribute), false) as C1ProductInfoAttribute[];
		}
	}
}
