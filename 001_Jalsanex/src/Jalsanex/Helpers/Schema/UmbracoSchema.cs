/*
 * Holds two compile-time constants for the partial static class: a public schema version number
 * and a private flag fixed to false.
 */
using System.Data.Common;
using NPoco;
using Jalsanex.Helpers.Schema;
using Umbraco.Cms.Core.Configuration.Models;
using Umbraco.Cms.Core.Hosting;
using Umbraco.Cms.Core.Migrations;
using Umbraco.Cms.Core.Runtime;
using Umbraco.Cms.Core.Services;
using Umbraco.Cms.Infrastructure.Migrations;
using Umbraco.Cms.Infrastructure.Migrations.Notifications;
using Umbraco.Cms.Infrastructure.Scoping;
using Umbraco.Extensions;
using Constants = Umbraco.Cms.Core.Constants;

namespace Jalsanex.Helpers.Schema;

public static partial class UmbracoSchema
{
    /// <summary>
    /// Public const, so other assemblies compile its value in and must be rebuilt to see a change.
    /// </summary>
    public const int SchemaVersion = 16002;

    /// <summary>
    /// Being const, any test of this flag is settled at compile time.
    /// </summary>
    private const bool AlwaysUpdate = false;
}
