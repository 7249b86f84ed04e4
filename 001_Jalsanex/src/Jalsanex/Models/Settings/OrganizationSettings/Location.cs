/*
 * Reads a postal location from a block, with its address fields, telephone numbers and e-mail
 * addresses, and formats the address as display strings. Both formatting methods borrow a
 * StringBuilder from the shared pool on GlobalStateService and hand it back in a finally block.
 * Each non-empty field goes through ShortCodeHelpers.WithShortCodes with the stored Umbraco
 * context before it is appended.
 */
using System.Collections.Generic;
using System.Text;
using Jalsanex.Helpers;
using Jalsanex.Services;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.Web;
using Umbraco.Extensions;

namespace Jalsanex.Models.Settings.OrganizationSettings;

public sealed class Location : EntityBase
{
    /// <summary>
    /// Kept so the formatting methods can reach the StringBuilder pool and pass the service on to
    /// shortcode expansion.
    /// </summary>
    public GlobalStateService GlobalStateService { get; }
    public IUmbracoContext UmbracoContext { get; }
    public BlockListItem LocationBlock { get; }
    public string Title { get; }
    public bool PrimaryMailingAddress { get; }
    public string Country { get; }
    public string StreetAddress { get; }
    public string StreetAddressLine2 { get; }
    public string StreetAddressLine3 { get; }
    public string City { get; }
    public string StateProvince { get; }
    public string PostalCode { get; }
    public List<Telephone> TelephoneNumbers { get; } = [];
    public List<Email> EmailAddresses { get; } = [];
    
    public Location(BlockListItem location, IUmbracoContext context, GlobalStateService globalStateService)
    {
        GlobalStateService = globalStateService;
        UmbracoContext = context;
        LocationBlock = location;
        Title = LocationBlock.Content.SafeValue("title", string.Empty);
        PrimaryMailingAddress = LocationBlock.Content.SafeValue("primaryMailingAddress", false);
        Country = LocationBlock.Content.SafeValue("country", "");
        StreetAddress = LocationBlock.Content.SafeValue("streetAddress", "");
        StreetAddressLine2 = LocationBlock.Content.SafeValue("streetAddressLine2", "");
        StreetAddressLine3 = LocationBlock.Content.SafeValue("streetAddressLine3", "");
        City = LocationBlock.Content.SafeValue("city", "");
        StateProvince = LocationBlock.Content.SafeValue("stateProvince", "");
        PostalCode = LocationBlock.Content.SafeValue("postalCode", "");
        
        // Telephone and e-mail entries are built in block order, one per block item.
        foreach(BlockListItem item in LocationBlock.Content.SafeBlocklistValue("telephoneNumbers"))
        {
            TelephoneNumbers.Add(new Telephone(item));
        }

        foreach(BlockListItem item in LocationBlock.Content.SafeBlocklistValue("emailAddresses"))
        {
            EmailAddresses.Add(new Email(item));
        }
    }

    public string GetStreetAddress()
    {
        StringBuilder finalAddress = GlobalStateService.StringBuilderPool.Get();
        
        try
        {
            if (!string.IsNullOrEmpty(StreetAddress))
            {
                finalAddress.Append(ShortCodeHelpers.WithShortCodes(StreetAddress, UmbracoContext, GlobalStateService));
            }

            if (!string.IsNullOrEmpty(StreetAddress) && !string.IsNullOrEmpty(StreetAddressLine2))
            {
                finalAddress.Append(", ");
            }
            if (!string.IsNullOrEmpty(StreetAddressLine2))
            {
                finalAddress.Append(ShortCodeHelpers.WithShortCodes(StreetAddressLine2,UmbracoContext,GlobalStateService));
            }

            if (!string.IsNullOrEmpty(StreetAddressLine3))
            {
                if (!string.IsNullOrEmpty(StreetAddress) || !string.IsNullOrEmpty(StreetAddressLine2))
                {
                    finalAddress.Append(", ");
                }
            }
            
            if (!string.IsNullOrEmpty(StreetAddressLine3))
            {
                finalAddress.Append(ShortCodeHelpers.WithShortCodes(StreetAddressLine3,UmbracoContext,GlobalStateService));
            }
            
            // The string is built before the finally block runs, so it is taken before the builder
            // goes back to the pool.
            return finalAddress.ToString();
        }
        finally
        {
            GlobalStateService.StringBuilderPool.Return(finalAddress);
        }
    }
    
    /// <summary>
    /// Builds a line such as "Springfield, IL 62701; USA" from city, state, postal code and
    /// country, with flags that leave out the postal code or the country. With includeCountry false
    /// the same data gives "Springfield, IL 62701".
    /// </summary>
    public string GetCityStateZipCountry(bool includePostalCode = true, bool includeCountry = true)
    {
        StringBuilder finalAddress = GlobalStateService.StringBuilderPool.Get();
        
        try
        {
            // When city, state and country are all empty, the result is empty even if a postal
            // code is set.
            if (string.IsNullOrEmpty(City) && string.IsNullOrEmpty(StateProvince) && string.IsNullOrEmpty(Country))
            {
                return finalAddress.ToString();
            }
            if (!string.IsNullOrEmpty(City))
            {
                finalAddress.Append(ShortCodeHelpers.WithShortCodes(City,UmbracoContext,GlobalStateService));
            }

            if (!string.IsNullOrEmpty(City) && !string.IsNullOrEmpty(StateProvince))
            {
                finalAddress.Append(", ");
            }
            if (!string.IsNullOrEmpty(StateProvince))
            {
                finalAddress.Append(ShortCodeHelpers.WithShortCodes(StateProvince,UmbracoContext,GlobalStateService));
            }

            // The postal code is written only when both city and state are present, so
            // "Springfield" with "62701" and no state gives just "Springfield".
            if (includePostalCode && !string.IsNullOrEmpty(PostalCode) && !string.IsNullOrEmpty(City) && !string.IsNullOrEmpty(StateProvince))
            {
                finalAddress.Append(' ');
                finalAddress.Append(ShortCodeHelpers.WithShortCodes(PostalCode,UmbracoContext,GlobalStateService));
            }

            if(includeCountry && !string.IsNullOrEmpty(Country)){
                // The "; " before the country appears only when a city or state came before it, so
                // a location with only a country gives just the country.
                if (!string.IsNullOrEmpty(City) || !string.IsNullOrEmpty(StateProvince))
                {
                    finalAddress.Append("; ");
                }
            }
            
            if(includeCountry && !string.IsNullOrEmpty(Country))
            {
                finalAddress.Append(ShortCodeHelpers.WithShortCodes(Country,UmbracoContext,GlobalStateService));
            }
            
            return finalAddress.ToString();
        }
        finally
        {
            GlobalStateService.StringBuilderPool.Return(finalAddress);
        }
    }
}
