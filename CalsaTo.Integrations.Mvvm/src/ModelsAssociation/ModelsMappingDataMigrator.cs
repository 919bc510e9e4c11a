/*
 * Rewrites a stored JSON mapping file so that top-level entries keyed by a plugin data source's
 * name become keyed by that source's instance URL. The parameterless MigrateStorage builds a
 * per-host-application file path under the local application data folder and passes it to the path
 * overload. The path overload reads the whole dictionary through StorageService, moves each
 * matching entry to its new key, and writes the file back only when at least one entry moved. Both
 * overloads catch and log any exception instead of rethrowing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.Providers;
using CalsaTo.Integrations.Mvvm.Services;
using Environment = System.Environment;

namespace CalsaTo.Integrations.Mvvm.ModelsAssociation
{
	public class ModelsMappingDataMigrator
	{
		private readonly IAppSettings _appSettings;
		private readonly IApplicationLoggingService _applicationLoggingService;
		private readonly IHostApplicationService _hostApplicationService;

		public ModelsMappingDataMigrator(IAppSettings appSettings, IApplicationLoggingService applicationLoggingService, IHostApplicationService hostApplicationService)
		{
			_appSettings = appSettings;
			_applicationLoggingService = applicationLoggingService;
			_hostApplicationService = hostApplicationService;
		}

		public async Task MigrateStorage()
		{
			try
			{
				var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Calvarix", $"ModelsMapping-{_hostApplicationService.HostApplication}.json");
				await this.MigrateStorage(filePath);
			}
			catch (Exception ex)
			{
				_applicationLoggingService.LogError(ex);
			}
		}

		public async Task MigrateStorage(string filePath)
		{
			try
			{
				var streamProvider = new FileStreamProvider(filePath);
				var storageService = new StorageService();
				// The outer key names a data source, first by name and after migration by instance
				// URL; each inner dictionary is keyed by a long and is moved as a whole, never
				// merged.
				Dictionary<string, Dictionary<long, MappingState>> itemsToMigrate = null;
				using (var stream = streamProvider.CreateReadStream())
				{
					itemsToMigrate = await storageService.Read<Dictionary<string, Dictionary<long, MappingState>>>(stream);
				}

				// When Read yields null there is nothing to migrate, and the file is left
				// untouched.
				if (itemsToMigrate is null)
					return;

				// ToDictionary throws on a duplicate or null name; the catch below logs that, so
				// no migration happens at all.
				var pluginDataSourcesByNames = _appSettings.PluginDataSources.ToDictionary(i => i.Name, i => i.InstanceUrl);

				var saveFile = false;
				foreach (var pluginDataSource in pluginDataSourcesByNames)
				{
					// Skipping sources whose URL equals their name matters: otherwise the entry
					// would be assigned to its own key and then removed, losing it.
					if (pluginDataSource.Value == pluginDataSource.Key) continue;

					if (itemsToMigrate.ContainsKey(pluginDataSource.Key))
					{
						var items = itemsToMigrate[pluginDataSource.Key];
						// An existing entry under the URL key is overwritten. For example, Name
						// "Main" with InstanceUrl "U1" turns {"Main": x} into {"U1": x}.
						itemsToMigrate[pluginDataSource.Value] = items;
						itemsToMigrate.Remove(pluginDataSource.Key);
						saveFile = true;
					}
				}

				// Without this check an unchanged file would be rewritten on every start.
				if (!saveFile) return;

				using (var stream = streamProvider.CreateWriteStream())
				{
					await storageService.Write(itemsToMigrate, stream);
				}
			}
			catch (Exception ex)
			{
				_applicationLoggingService.LogError(ex);
			}
		}
	}
}
