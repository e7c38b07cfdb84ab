/*
 * Store product data: title, description, id, decimal price with its formatted text, currency
 * symbol and code, locale and country code.
 */
namespace Zenmetor.IAP;

public interface IIAPProduct
{
	string title { get; }

	string description { get; }

	string productIdentifier { get; }

	decimal price { get; }

	string priceAsString { get; }

	string currencySymbol { get; }

	string currencyCode { get; }

	string localeIdentifier { get; }

	string countryCode { get; }
}
