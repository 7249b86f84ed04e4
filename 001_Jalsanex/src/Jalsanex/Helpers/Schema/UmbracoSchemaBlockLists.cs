/*
 * Creates the site's Block List data types in Umbraco through the data type service held by the
 * given GlobalStateService. Each section pairs a list key and name from Identifiers with the
 * element type keys that list may hold. CreateUpdate runs the sections in a fixed order and passes
 * a single bResult flag through them: a section runs only while every earlier section has returned
 * true, so the first false result skips all later sections and is what the caller receives. Each
 * section builds a BlockListDataTypeConfig and passes it to TryCreateBlockListDataType, together
 * with the shared property editor collection and configuration serializer. Only the content-blocks
 * section first looks up its key and skips creation when a data type already exists.
 */
using Microsoft.Extensions.DependencyInjection;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Models.Blocks;
using Umbraco.Cms.Core.Models.PublishedContent;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;
using static Jalsanex.Identifiers;

namespace Jalsanex.Helpers.Schema {
  /// <summary>
  /// Static holder for the block list setup; it keeps no state of its own, and everything it needs
  /// comes from the GlobalStateService argument.
  /// </summary>
  public static class UmbracoSchemaBlockLists {

    /// <summary>
    /// Returns true only when every section that ran reported success. The twelve sections are
    /// chained, so a false result from, for example, the Email Addresses section leaves Form
    /// Selects through Telephone Numbers untouched and returns false.
    /// </summary>
    public static bool CreateUpdate(Jalsanex.Services.GlobalStateService globalStateService) {

      // Starts true so the first section runs. After that it is overwritten only by helper
      // results, never reset to true.
      bool bResult = true;

      //=====================//
      //--- ContentBlocks ---//
      //=====================//

      if (bResult) {

        // The existence check is on the data type service by key. When a data type is found, no
        // call is made and bResult stays true, so the later sections still run.
        if (Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.GetDataType(
          globalStateService.DataTypeService,
          BlockListContentBlocks.NodeKey
          ) == null) {

          // The creation result replaces bResult here only when the lookup returned null; its
          // success or failure then decides whether the Domain Redirects section runs.
          bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
            globalStateService.DataTypeService,
            new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
              Key = BlockListContentBlocks.NodeKey,
              EditorName = BlockListContentBlocks.Name,
              BlockConfigurations = [
                new BlockListConfiguration.BlockConfiguration() {
                  // This is the only block configuration in the file that sets a settings element
                  // type; every other list below gives just a content element type.
                  ContentElementTypeKey = SharedBlockBlock.NodeKey,
                  SettingsElementTypeKey = BlockSettings.NodeKey,
                },
              ],
              PropertyEditorCollection = globalStateService.PropertyEditorCollection,
              ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
            });

        }

      }

      //===============================//
      //--- Domain Redirects ---//
      //===============================//

      if (bResult) {

        // Unlike the content-blocks section, this call is made without a prior lookup. Its return
        // value alone decides whether the following sections run, so what happens when the key
        // already exists depends on TryCreateBlockListDataType.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListDomainRedirects.NodeKey,
            EditorName = BlockListDomainRedirects.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                // Each redirect entry in this list is built from the single DomainRedirect element
                // type.
                ContentElementTypeKey = DomainRedirect.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //===============================//
      //--- Email Addresses ---//
      //===============================//

      if (bResult) {

        // The email address list allows one element type, Email, and follows the same chaining as
        // the other sections.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListEmailAddresses.NodeKey,
            EditorName = BlockListEmailAddresses.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                // The entries of this list can hold only Email elements.
                ContentElementTypeKey = Email.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //=====================//
      //--- Form Selects ---//
      //=====================//

      if (bResult) {

        // Builds the list of options offered by a form select field. It comes before Form Fields
        // in the run order.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListFormSelectItems.NodeKey,
            EditorName = BlockListFormSelectItems.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                // Only FormSelectItem elements are allowed here.
                ContentElementTypeKey = FormSelectItem.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //===================//
      //--- Form Fields ---//
      //===================//

      if (bResult) {

        // This is the only list with more than one block configuration. Seven form field element
        // types are allowed, each without a settings type.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListFormFields.NodeKey,
            EditorName = BlockListFormFields.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                // Each field kind is a separate BlockConfiguration entry. Allowing another field
                // type means adding one more entry to this array.
                ContentElementTypeKey = FormCheckBoxField.NodeKey
              },
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = FormHiddenField.NodeKey
              },
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = FormMemberNameField.NodeKey
              },
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = FormRadioField.NodeKey
              },
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = FormSelectField.NodeKey
              },
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = FormTextField.NodeKey
              },
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = FormFileUploadField.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });

      }

      //===============================//
      //--- Injected Code ---//
      //===============================//

      if (bResult) {

        // The Injected Code list holds InjectableCode elements and runs only after Form Fields
        // succeeded.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListInjectedCode.NodeKey,
            EditorName = BlockListInjectedCode.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = InjectableCode.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //================================//
      //--- Mailing Addresses ---//
      //================================//

      if (bResult) {

        // The section is headed Mailing Addresses but uses the BlockListLocations key and name.
        // Any lookups of this data type go by that key.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListLocations.NodeKey,
            EditorName = BlockListLocations.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                // MailingAddress is the only element type allowed in the BlockListLocations list.
                ContentElementTypeKey = MailingAddress.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //================================//
      //--- Menu Items ---//
      //================================//

      if (bResult) {

        // Creates the menu item list; a failure here stops the Path Redirects, Site Access Keys,
        // Social Networks and Telephone Numbers sections.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListMenuItems.NodeKey,
            EditorName = BlockListMenuItems.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = MenuItem.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //===============================//
      //--- Path Redirects ---//
      //===============================//

      if (bResult) {

        // Path redirects get their own list, separate from the domain redirects created earlier,
        // each with its own element type.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListPathRedirects.NodeKey,
            EditorName = BlockListPathRedirects.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = PathRedirect.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //===============================//
      //--- Site Access Keys ---//
      //===============================//

      if (bResult) {

        // Site access keys are stored as SiteAccessKey elements in a dedicated list.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListSiteAccessKeys.NodeKey,
            EditorName = BlockListSiteAccessKeys.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = SiteAccessKey.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //===============================//
      //--- Social Networks ---//
      //===============================//

      if (bResult) {

        // Each entry of the social network list is a SocialNetwork element.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListSocialNetworks.NodeKey,
            EditorName = BlockListSocialNetworks.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = SocialNetwork.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      //===============================//
      //--- Telephone Numbers ---//
      //===============================//

      if (bResult) {

        // This is the last section; its result, or the first earlier false, becomes the method's
        // return value.
        bResult = Jalsanex.Helpers.Schema.Helpers.UmbracoSchemaDataTypeHelpers.TryCreateBlockListDataType(
          globalStateService.DataTypeService,
          new Jalsanex.Helpers.Schema.Configurations.BlockListDataTypeConfig {
            Key = BlockListTelephoneNumbers.NodeKey,
            EditorName = BlockListTelephoneNumbers.Name,
            BlockConfigurations = [
              new BlockListConfiguration.BlockConfiguration() {
                ContentElementTypeKey = Telephone.NodeKey
              },
            ],
            PropertyEditorCollection = globalStateService.PropertyEditorCollection,
            ConfigurationEditorJsonSerializer = globalStateService.ConfigurationEditorJsonSerializer
          });
      }

      // The result is true only if every section ran and succeeded; otherwise it is the first
      // false result that stopped the chain.
      return bResult;

    }

  }

}
