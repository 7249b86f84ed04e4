using Microsoft.Extensions.DependencyInjection;
using Jalsanex.Components;
using Jalsanex.Configuration;
using Jalsanex.Models;
using Jalsanex.Services;
using Umbraco.Cms.Api.Common.OpenApi;
using Umbraco.Cms.Core.Composing;
using Umbraco.Cms.Core.DependencyInjection;
using Umbraco.Cms.Core.Events;
using Umbraco.Cms.Core.Notifications;
using Umbraco.Cms.Core.Security;
using Umbraco.Extensions;

namespace Jalsanex.Composers;

/// <summary>
/// Registers the index fields, the indexer component, the startup migration handler, the
/// authenticator-app two-factor provider and the jalsanex OpenAPI document.
/// </summary>
public sealed class StartupComposerMyCustomComposer : IComposer
{
    public void Compose(IUmbracoBuilder builder)
    {
        builder.Services.ConfigureOptions<ConfigureExternalIndexOptions>();
        builder.Components().Append<IndexerComponent>();
        builder.AddNotificationHandler<UmbracoApplicationStartingNotification, StartupComposerHandler>();
        new BackOfficeIdentityBuilder(builder.Services).AddTwoFactorProvider<UmbracoUserAppAuthenticator>("Authenticator App Provider");
        builder.AddBackOfficeOpenApiDocument("jalsanex", new ConfigureSwaggerGenOptions().Configure);
    }
}

/// <summary>
/// Runs the jalsanex table migrations and the schema update while the application starts, before it takes requests.
/// </summary>
public sealed class StartupComposerHandler : INotificationHandler<UmbracoApplicationStartingNotification>
{
    //Umbraco Services
    private readonly Umbraco.Cms.Core.Scoping.ICoreScopeProvider _scopeProvider;
    private readonly Umbraco.Cms.Core.Migrations.IMigrationPlanExecutor _migrationPlanExecutor;
    private readonly Umbraco.Cms.Core.Services.IKeyValueService _keyValueService;
    private readonly Umbraco.Cms.Core.Services.IRuntimeState _runtimeState;

    public StartupComposerHandler(GlobalStateService globalStateService, Umbraco.Cms.Core.Scoping.ICoreScopeProvider scopeProvider, Umbraco.Cms.Core.Migrations.IMigrationPlanExecutor migrationPlanExecutor,
    Umbraco.Cms.Core.Services.IKeyValueService keyValueService, Umbraco.Cms.Core.Services.IRuntimeState runtimeState)
    {
        _scopeProvider = scopeProvider;
        _migrationPlanExecutor = migrationPlanExecutor;
        _keyValueService = keyValueService;
        _runtimeState = runtimeState;
        GlobalStateService = globalStateService;
    }

    // Private Properties
    private GlobalStateService GlobalStateService { get; }



    #region Umbraco Notifications

    /// <summary>
    /// Handles the notification of the Start of the Application 
    /// </summary>
    /// <param name="notification">Notification Contract</param>
    public void Handle(UmbracoApplicationStartingNotification notification)
    {
        // Below Run (for example while installing or upgrading) the database may not be ready, so
        // nothing is migrated.
        if (_runtimeState.Level < Umbraco.Cms.Core.RuntimeLevel.Run)
        {
            return;
        }

        Serilog.Log.Information("Jalsanex => Checking settings table...");

        // execute migration
        Umbraco.Cms.Infrastructure.Migrations.MigrationPlan jalsanexTablesupgrades = new Jalsanex.Migrations.JalsanexTableMigrationPlan();

        // The Upgrader records the last applied plan state in the key-value store, so each start
        // runs only the steps that are still pending. It is waited for, because the schema update
        // below reads the table it creates.
        Umbraco.Cms.Infrastructure.Migrations.Upgrade.Upgrader verUpgrader = new Umbraco.Cms.Infrastructure.Migrations.Upgrade.Upgrader(jalsanexTablesupgrades);
        verUpgrader.ExecuteAsync(_migrationPlanExecutor, _scopeProvider, _keyValueService).GetAwaiter().GetResult();

        // A failed schema update is only logged, and startup continues.
        if (!Jalsanex.Helpers.Schema.UmbracoSchema.CreateUpdateSchema(GlobalStateService, false))
        {
            Serilog.Log.Error("Jalsanex => Could not create/update schema");
        }

        Serilog.Log.Information("Jalsanex => Settings table check complete");
    }

    #endregion
}
