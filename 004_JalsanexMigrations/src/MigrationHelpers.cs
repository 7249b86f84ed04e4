/*
 * Migration helpers that work on the Umbraco objects a package needs. They import package XML from
 * an embedded resource, place document types into named folders, turn on culture variation, rename
 * document types, edit Block List data type configuration, and store image aspect ratios on media.
 * Most methods fetch an entity through the service passed in, change it, and save it through the
 * same service. When a lookup finds nothing, they skip the work quietly; only the package import
 * throws. MoveContentTypeToSubfolder relies on CheckCreateContentTypeSubFolder to find or create
 * its target folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.AspNetCore.Hosting;
using SixLabors.ImageSharp;
using Microsoft.Extensions.Logging;
using Jalsanex.Migrations.Helpers;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.PropertyEditors.ValueConverters;
using Umbraco.Cms.Core.IO;
using Umbraco.Cms.Core.PropertyEditors;
using Umbraco.Cms.Core.Services;
using Umbraco.Extensions;
using Constants = Umbraco.Cms.Core.Constants;

namespace Jalsanex.Migrations
{
    public static class MigrationHelpers
    {
        
        // we need to read the package XML from an embedded resource
        public static void ImportEmbeddedPackageByName(string packageFileName, IPackagingService packagingService)
        {
            if (packageFileName == null) throw new ArgumentNullException(nameof(packageFileName));

            // This is the assembly that holds this code. Resource names are the assembly name, a
            // dot, then the file name, so assembly "Asm" and file "package.xml" give
            // "Asm.package.xml".
            var callingAssembly = Assembly.GetExecutingAssembly();
            var assemblyName = callingAssembly.GetName().Name;
            var resourceFile = callingAssembly.GetManifestResourceStream(assemblyName + "." + packageFileName);
            // GetManifestResourceStream returns null when no embedded resource has that name, so a
            // wrong file name or build action ends up here.
            if (resourceFile == null) throw new Exception($"{Config.PackageName} => Migration error: could not create package stream ({packageFileName})");

            string fileContent;
            // Disposing the reader also disposes the resource stream.
            using (StreamReader sr = new StreamReader(resourceFile))
            {
                fileContent = sr.ReadToEnd();
            }

            // Checking for empty content first gives a clearer error than the one Parse would
            // throw on empty text.
            if (fileContent.IsEmpty()) throw new Exception($"{Config.PackageName} => Migration error: package stream was empty ({packageFileName})");

            // Malformed XML throws an XmlException from Parse, before the packaging service is
            // called.
            var xml = XDocument.Parse(fileContent);
            if (xml == null) throw new Exception($"{Config.PackageName} => Migration error: XML document failure ({packageFileName})");

            packagingService.InstallCompiledPackageData(xml);
        }

        /// <summary>
        /// Returns the id of a folder named folderName for the document type, or -1. It gives -1
        /// when the alias is unknown, when no folders exist, when the type's parent is not a
        /// folder, or when creating the folder fails. A matching folder is looked for, and created
        /// if missing, inside the type's current folder. For example, a type in "Blocks" with
        /// folderName "Content" gets "Blocks/Content".
        /// </summary>
        public static int CheckCreateContentTypeSubFolder(
            string documentTypeAlias,
            string folderName,
            IContentTypeService contentTypeService)
        {
            int folderId = -1;
            // The folder list is read once, and the lookup of an existing sibling folder below
            // uses this snapshot.
            var contentTypeFolders = contentTypeService.GetContainers();
            var contentType = contentTypeService.Get(documentTypeAlias);

            // With no folders at all, the document type cannot be inside one, so -1 is kept.
            if (contentType != null && contentTypeFolders.Any())
            {
                // does the doc type already live in a folder with the correct name?
                var parentFolder = contentTypeService.GetContainer(contentType.ParentId);
                // GetContainer returns null when ParentId is not a folder id, such as a type at
                // the root, so the result stays -1.
                if (parentFolder != null)
                {
                    if (parentFolder.Name != folderName)
                    {
                        // SingleOrDefault throws if two folders with this name share the same
                        // parent. It only searches directly under the current parent folder.
                        var existingFolder = contentTypeFolders.SingleOrDefault(f => f.Name == folderName && f.ParentId == parentFolder.Id);
                        if (existingFolder != null)
                        {
                            folderId = existingFolder.Id;
                        }
                        else
                        {
                            // we'll have to create the folder
                            var newFolderGuid = Guid.NewGuid();
                            // The new folder is found again by the generated GUID to get its
                            // integer id, which is what ParentId needs.
                            contentTypeService.CreateContainer(parentFolder.Id, newFolderGuid, folderName);
                            var newFolder = contentTypeService.GetContainer(newFolderGuid);
                            if (newFolder != null)
                            {
                                folderId = newFolder.Id;
                            }
                        }
                    } 
                    else // the doc type is already in the correct folder
                    {
                        folderId = parentFolder.Id;
                    }
                }
            }

            return folderId;
        }

        /// <summary>
        /// Aliases with no matching document type are skipped. Each remaining type is saved only
        /// when the folder id differs from its current ParentId, so running this again after a move
        /// changes nothing.
        /// </summary>
        public static void MoveContentTypeToSubfolder(IEnumerable<string> aliases, string subFolderName, IContentTypeService contentTypeService)
        {
            foreach (var alias in aliases)
            {
                var contentType = contentTypeService.Get(alias);
                if (contentType != null)
                {
                    // The helper looks the type up again by alias and returns -1 when no folder
                    // applies.
                    var targetFolderId = CheckCreateContentTypeSubFolder(alias, subFolderName, contentTypeService);
                    if (targetFolderId != contentType.ParentId) 
                    { 
                        contentType.ParentId = targetFolderId;
                        contentTypeService.Save(contentType);
                    }
                }
            }
        }

        /// <summary>
        /// The document type must vary by culture before its properties can. Property names are
        /// matched to aliases case-insensitively, so "Title" matches "title". Names with no match
        /// are skipped, and one save at the end stores every change. An unknown document type alias
        /// does nothing.
        /// </summary>
        public static void EnableVaryByCulture(string docTypeAlias, IEnumerable<string> propertyNames, IContentTypeService contentTypeService)
        {
            var docType = contentTypeService.Get(docTypeAlias);
            if (docType != null)
            {
                docType.SetVariesBy(ContentVariation.Culture);
                foreach (var propertyName in propertyNames)
                {
                    var property = docType.PropertyTypes.FirstOrDefault(p => p.Alias.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase));
                    if (property == null) { continue; }
                    property.SetVariesBy(ContentVariation.Culture);
                }
                contentTypeService.Save(docType);
            }
        }

        /// <summary>
        /// Changes the alias, name and description together and returns the type's Key. The Key
        /// does not change with the alias, so callers can keep referring to the type. When no type
        /// has currentDocTypeAlias, nothing is saved and a default Guid is returned.
        /// </summary>
        public static Guid RenameDocumentType(string currentDocTypeAlias, string newDocTypeAlias, string newNodeName, string newNodeDescription, IContentTypeService contentTypeService)
        {
            var docType = contentTypeService.Get(currentDocTypeAlias);
            if (docType != null)
            {
                docType.Name = newNodeName;
                docType.Alias = newDocTypeAlias;
                docType.Description = newNodeDescription;
                contentTypeService.Save(docType);
                return docType.Key;
            }
            return new Guid();
        }

        /// <summary>
        /// Relabels the first block in the Block List configuration whose content element type key
        /// is docTypeKey. The configuration object is changed in place, and the data type is saved
        /// only when such a block exists.
        /// </summary>
        public static void ChangeBlockListDataTypeLabel(Guid dataTypeKey, Guid docTypeKey, string label, IDataTypeService dataTypeService)
        {
            // set Block List editor label for the given datatype
            var dataType = dataTypeService.GetDataType(dataTypeKey);
            // The cast expects the data type to hold a Block List configuration; a null data type
            // gives a null config, which skips the update.
            var dataTypeConfig = (BlockListConfiguration?)dataType?.Configuration;
            if (dataTypeConfig != null && dataType != null)
            {
                var contentGridTextBlockConfig = dataTypeConfig.Blocks.FirstOrDefault(b => b.ContentElementTypeKey == docTypeKey);
                if (contentGridTextBlockConfig != null)
                {
                    contentGridTextBlockConfig.Label = label;
                    dataTypeService.Save(dataType);
                }
            }
        }

        public static void AddBlockToPicker(string blockDocTypeAlias, string labelPrefix, string blockNamePropertyAlias, IContentTypeService contentTypeService, IDataTypeService dataTypeService)
        {
            // add new Block to item picker datatype
            var editorGroupsDataType = dataTypeService.GetDataType(Guid.Parse("31514cdf-0768-4d2d-9093-e72856a0f306"));
            var editorGroupsDtConfig = (BlockListConfiguration?)editorGroupsDataType?.Configuration;
            if (editorGroupsDtConfig != null && editorGroupsDataType != null)
            {
                var buildingBlocksDocType = contentTypeService.Get(blockDocTypeAlias);
                // Each added block also needs the "blockSettings" element type as its settings
                // type; if either type is missing, nothing changes.
                var blockSettingsDocType = contentTypeService.Get("blockSettings");
                if (buildingBlocksDocType != null && blockSettingsDocType != null)
                {
                    // No existing block is checked first, so each call adds another entry. With
                    // labelPrefix "Text" and blockNamePropertyAlias "title", the label becomes
                    // {{($settings.hidden == 1 ? 'HIDDEN / ' : '') + 'Text / ' + title}}, which
                    // shows "HIDDEN / Text / " plus the title when the hidden setting is 1.
                    var updatedBlocks = editorGroupsDtConfig.Blocks.Append(new BlockListConfiguration.BlockConfiguration
                    {
                        Label = "{{($settings.hidden == 1 ? \'HIDDEN / \' : \'\') + \'" + labelPrefix + " / \' + " + blockNamePropertyAlias + "}}",
                        ContentElementTypeKey = buildingBlocksDocType.Key,
                        SettingsElementTypeKey = blockSettingsDocType.Key,
                        EditorSize = "medium"
                    });
                    // Append returns a new sequence and leaves the array alone, so the result has
                    // to be assigned back before saving.
                    editorGroupsDtConfig.Blocks = updatedBlocks.ToArray();
                    dataTypeService.Save(editorGroupsDataType);
                }
            }
        }

        /// <summary>
        /// For every media item of type "Image", stores width divided by height in "aspectRatio".
        /// When "darkModeImage" has a source path, it also stores that image's ratio in
        /// "darkModeAspectRatio". Each item is saved whether or not any ratio was set.
        /// </summary>
        public static void UpdateMediaAspectRatios(
            IMediaTypeService mediaTypeService,
            IMediaService mediaService,
            MediaFileManager mediaFileManager,
            IWebHostEnvironment webHostEnvironment)
        {
            var imageMediaType = mediaTypeService.Get("Image");
            if (imageMediaType != null)
            {
                // Page 0 with size int.MaxValue fetches all images in one page. ToList loads them
                // before any save happens in the loop.
                foreach (var mediaItem in mediaService.GetPagedOfType(imageMediaType.Id, 0, int.MaxValue, out _).ToList())
                {
                    string? filePath = null;

                    try
                    {
                        // Only the filePath output of GetFile is used here; the stream is opened
                        // just so it can be disposed.
                        using (var umbFile = mediaFileManager.GetFile(mediaItem, out filePath, Constants.Conventions.Media.File))
                        {
                            if (filePath.HasValue())
                            {
                                // MapPath turns the stored media path into a physical path under
                                // the web host environment for ImageSharp to load.
                                using (var image = Image.Load(filePath.MapPath(webHostEnvironment)))
                                {
                                    if (image != null)
                                    {
                                        // A 1920×1080 image gives 1920/1080 ≈ 1.7778. A zero
                                        // height stores 0 instead of dividing.
                                        var aspectRatio = image.Height != 0 ? (decimal)image.Width / (decimal)image.Height : 0m;

                                        mediaItem.SetValue("aspectRatio", aspectRatio);
                                    }
                                }
                            }
                        }
                    }
                    catch
                    {
                    }

                    // It stays empty unless the dark mode cropper value has a non-empty Src, which
                    // decides whether the second image is loaded.
                    var darkImagePath = string.Empty;
                    var darkImgMediaJson = mediaItem.Properties["darkModeImage"]?.GetValue();
                    if (darkImgMediaJson != null)
                    {
                        // The property is expected to hold image cropper JSON. Case-insensitive
                        // matching lets a lowercase "src" key fill Src.
                        var darkImgObject = System.Text.Json.JsonSerializer.Deserialize<ImageCropperValue>((string)darkImgMediaJson, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                        if (darkImgObject != null && darkImgObject.Src.HasValue())
                        {
                            darkImagePath = darkImgObject.Src;
                        }
                    }

                    if (darkImagePath.HasValue())
                    {
                        try
                        {
                            // Any failure to load the dark mode image is caught below, and the
                            // main ratio set earlier is still saved.
                            using (var image = Image.Load(darkImagePath.MapPath(webHostEnvironment)))
                            {
                                if (image != null)
                                {
                                    var aspectRatio = image.Height != 0 ? (decimal)image.Width / (decimal)image.Height : 0m;

                                    mediaItem.SetValue("darkModeAspectRatio", aspectRatio);
                                }
                            }
                        }
                        catch
                        {
                        }
                    }

                    // The item is saved even when both image loads failed, so other items are
                    // still processed.
                    mediaService.Save(mediaItem);
                }
            }
        }
    }
}
