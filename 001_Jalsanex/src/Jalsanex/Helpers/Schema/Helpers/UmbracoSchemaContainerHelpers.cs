using System;
using System.Linq;
using Umbraco.Cms.Core;
using Umbraco.Cms.Core.Models;
using Umbraco.Cms.Core.Services;

namespace Jalsanex.Helpers.Schema.Helpers;

/// <summary>
/// Finds, creates and deletes document type folders by name path, for example ["A","B"] for folder
/// B inside A.
/// </summary>
public static class UmbracoSchemaContainerHelpers
{
    /// <summary>
    /// Creates each missing segment under its parent and returns the last one. Returns false on an
    /// empty path.
    /// </summary>
    public static bool TryCreateContainer(this IContentTypeService contentTypeService, string[] containerPath, out EntityContainer? contentContainer)
    {
        contentContainer = null;

        // Validate path
        if (containerPath.Length == 0)
        {
            return false;
        }

        var isSuccessful = true;

        // Retrieve all document type containers
        var containers = contentTypeService.GetContainers([]).ToList();

        // Traverse the collections - given the container hierarchy
        var expectedParentId = -1;
        // Level i+1 and a parent id starting at -1 tie each segment to its place. Without the
        // parent match, same-named folders elsewhere would match.
        for (var i = 0; i < containerPath.Length; i++)
        {
            // Init
            var segment = containerPath[i];

            // Check to see if container exists
            var container = containers.SingleOrDefault(c => c.Name == segment && c.Level == i + 1 && c.ParentId == expectedParentId);

            // Container doesn't exist, create it
            if (container is null)
            {
                // Create it
                var key = Guid.NewGuid();
                // The list was read before the loop, so newly created folders are read back by key
                // rather than found in that list.
                try
                {
                    contentTypeService.CreateContainer(expectedParentId, key, segment);
                    container = contentTypeService.GetContainer(key);
                    if (container is null)
                    {
                        // Folders created for earlier segments stay in place when a later one
                        // fails.
                        isSuccessful = false;
                        break;
                    }
                }
                catch
                {
                    isSuccessful = false;
                    break;
                }
            }

            // Update expected parent container id
            expectedParentId = container.Id;

            // Should assign?
            if (i == containerPath.Length - 1)
            {
                contentContainer = container;
            }
        }

        return isSuccessful;
    }

    /// <summary>
    /// Same walk as create, but read only. Fails at the first missing segment.
    /// </summary>
    public static bool TryContainerExists(this IContentTypeService contentTypeService, string[] containerPath, out EntityContainer? contentContainer)
    {
        contentContainer = null;

        // Validate path
        if (containerPath.Length == 0)
        {
            return false;
        }

        var isSuccessful = true;

        // Retrieve all document type containers
        var containers = contentTypeService.GetContainers([]).ToList();

        // Traverse the collections - given the container hierarchy
        var expectedParentId = -1;
        for (var i = 0; i < containerPath.Length; i++)
        {
            // Init
            var segment = containerPath[i];

            // Check to see if container exists
            var container = containers.SingleOrDefault(c => c.Name == segment && c.Level == i + 1 && c.ParentId == expectedParentId);

            // Container doesn't exist
            if (container is null)
            {
                isSuccessful = false;
                break;
            }

            // Update expected parent container id
            expectedParentId = container.Id;

            // Should assign?
            if (i == containerPath.Length - 1)
            {
                contentContainer = container;
            }
        }

        return isSuccessful;
    }

    /// <summary>
    /// Deletes only the last segment. The parent folders are kept.
    /// </summary>
    public static bool TryDeleteContainer(this IContentTypeService contentTypeService, string[] containerPath, out EntityContainer? contentContainer)
    {
        contentContainer = null;

        // Validate path
        if (containerPath.Length == 0)
        {
            return false;
        }

        var isSuccessful = true;

        // Retrieve all document type containers
        var containers = contentTypeService.GetContainers([]).ToList();

        // Traverse the collections - given the container hierarchy
        var expectedParentId = -1;
        for (var i = 0; i < containerPath.Length; i++)
        {
            // Init
            var segment = containerPath[i];

            // Check to see if container exists
            var container = containers.SingleOrDefault(c => c.Name == segment && c.Level == i + 1 && c.ParentId == expectedParentId);

            // Container doesn't exist
            if (container is null)
            {
                // A missing segment returns true with a null container, so a path that does not
                // exist counts as success.
                break;
            }

            // Delete?
            if (i == containerPath.Length - 1)
            {
                // Delete the container
                try
                {
                    // A failed delete still sets the container out value, so the caller gets it
                    // alongside false.
                    isSuccessful = contentTypeService.DeleteContainer(container.Id).Success;
                }
                catch
                {
                    isSuccessful = false;
                }
            }

            // Update expected parent container id
            expectedParentId = container.Id;

            // Should assign?
            if (i == containerPath.Length - 1)
            {
                contentContainer = container;
            }
        }

        return isSuccessful;
    }
}
