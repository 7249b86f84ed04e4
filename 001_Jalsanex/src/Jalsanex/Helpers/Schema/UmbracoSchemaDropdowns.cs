/*
 * Creates four dropdown data types in Umbraco, each with a fixed list of option strings, through
 * the data type service of the given GlobalStateService. CreateUpdate runs the sections in order
 * and chains them through bResult, so the first section whose TryCreateDropdownDataType call
 * returns false stops all later ones and becomes the return value. Every section passes the shared
 * property editor collection and configuration serializer along with its own key, name and values.
 */
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Web.Common.PublishedModels;
using Umbraco.Extensions;
using static Jalsanex.Identifiers;

namespace Jalsanex.Helpers.Schema {
  /// <summary>
  /// Static holder for the dropdown setup; it keeps no state between calls.
  /// </summary>
  public static class UmbracoSchemaDropdowns {

    /// <summary>
    /// Returns true only when all four dropdown data types were handled successfully. For example,
    /// a false result from the social network section means the web page type and form type
    /// dropdowns are never attempted.
    /// </summary>
    public static bool CreateUpdate(Jalsanex.Services.GlobalStateService globalStateService) {

      // Starts true so the first section runs; each later section checks it before running.
      bool bResult = true;

      //===============================//
      //--- Dropdown Field Data Type ---//
      //===============================//

      if (bResult) {

        // The field dropdown offers twenty entries, ending with a catch-all "Other". The strings
        // are stored as the option values themselves, so renaming one changes the stored value.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateDropdownDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.DropdownDataTypeConfig {
            Key = DropdownFieldDataType.NodeKey,
            EditorName = DropdownFieldDataType.Name,
            ValueList = [
              "First Name",
              "Middle Name",
              "Last Name",
              "Full Name",
              "Name Prefix",
              "Name Suffix",
              "Gender",
              "Pronouns",
              "Email",
              "Telephone",
              "Organization Name",
              "Job Title",
              "Street Address",
              "Street Address Line 2",
              "City",
              "State",
              "Postal Code",
              "Country",
              "Message",
              "Other"
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //===============================//
      //--- Social Network Dropdown ---//
      //===============================//

      if (bResult) {

        // The network names are listed alphabetically; the order of the array is the order in
        // which they are passed to the helper.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateDropdownDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.DropdownDataTypeConfig {
            Key = DropdownSocialNetwork.NodeKey,
            EditorName = DropdownSocialNetwork.Name,
            ValueList = [
              "Bluesky",
              "Facebook",
              "Github",
              "Instagram",
              "LinkedIn",
              "Mastodon",
              "Pinterest",
              "Snapchat",
              "Threads",
              "TikTok",
              "X",
              "YouTube"
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //===============================//
      //--- Web Page Type Dropdown ---//
      //===============================//

      if (bResult) {

        // The values are lowercase and use dotted sub-types such as "music.song", in the form of
        // Open Graph object types, rather than display labels.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateDropdownDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.DropdownDataTypeConfig {
            Key = DropdownWebPageType.NodeKey,
            EditorName = DropdownWebPageType.Name,
            ValueList = [
              "website",
              "article",
              "book",
              "profile",
              "music.song",
              "music.album",
              "music.playlist",
              "music.radio_station",
              "video.movie",
              "video.episode",
              "video.tv_show"
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //=================================//
      //--- Form Type Selection Field ---//
      //=================================//

      if (bResult) {

        // Lists seven kinds of submission, from article posts to signup forms. This section runs
        // only if the three dropdowns before it succeeded.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateDropdownDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.DropdownDataTypeConfig {
            Key = DropdownFormType.NodeKey,
            EditorName = DropdownFormType.Name,
            ValueList = [
              "Article or Blog Post",
              "Comment",
              "Contact Form",
              "Forum Post",
              "Forum Post Reply",
              "Private Message",
              "Signup Form"
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      // The result is true only when all four sections succeeded; otherwise it is the first
      // failure's false.
      return bResult;

    }

  }

}
