/*
 * Checks how host models are paired with the server's model stacks and how those pairs are stored.
 * HostModels supplies a fixed pair of host models and the test server supplies the stacks.
 * Mappings go to a JSON file under a per-test data folder set through XDG_DATA_HOME. One test
 * saves mappings step by step and records the states ModelsSynchronizationService reports. The
 * other writes a mapping in an older layout, keyed by the data source name, and checks that
 * ModelsMappingDataMigrator moves it to the server URL key and only once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Mvvm.ModelsAssociation;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Models;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.Services;
using CalsaTo.Integrations.Mvvm.ModelsAssociation.ViewModels;
using Newtonsoft.Json;
using Xunit;

namespace CalsaTo.Integrations.Mvvm.Tests
{
    /// <summary>
    /// Job 3: host models beside the server's model stacks, their associations stored and read,
    /// and the move of an old stored mapping to the data source's URL.
    /// </summary>
    public class ModelsAssociationTests : IDisposable
    {
        /// <summary>
        /// Fixed host model ids, so stored mapping entries can be compared by value with the
        /// expected ones.
        /// </summary>
        private static readonly Guid ArchitectureModel = Guid.Parse("6b0e9a8c-1d2f-4e3a-9b5c-7d8e9f0a1b2c");
        private static readonly Guid StructureModel = Guid.Parse("0c1d2e3f-4a5b-4c6d-8e7f-9a0b1c2d3e4f");
        /// <summary>
        /// Kept so Dispose can put the variable back. If it was unset this is null, and setting
        /// null removes the variable again.
        /// </summary>
        private readonly string _previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own empty
        /// folder.
        /// </summary>
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public ModelsAssociationTests()
        {
            // Local application data (where the mapping file lives) is this fresh folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _previousDataHome);
        }

        /// <summary>
        /// The host side: two open models.
        /// </summary>
        public sealed class HostModels : ModelsProvider
        {
            public HostModels(IBimApiService bimApiService) : base(bimApiService)
            {
            }

            /// <summary>
            /// Returns a new list on every call and ignores includeHidden, so each caller sees both
            /// models.
            /// </summary>
            public override IList<Model> GetModels(bool includeHidden) => new List<Model>
            {
                new Model { FileName = "RSC_ARC.nwc", Guid = ArchitectureModel },
                new Model { FileName = "RSC_STR.nwc", Guid = StructureModel }
            };
        }

        [Fact]
        public async Task PickedStacksAreStoredAndTheOpenModelsStateFollows()
        {
            using (var session = new ServerSession())
            {
                var host = new HostModels(session.BimApi);
                // GetCalvarixModels reads the project's stacks from the test server; their ids and
                // display names are the values mapped and asserted below.
                var stacks = await host.GetCalvarixModels(ServerSession.ProjectId);
                Assert.Equal(new[] { "ms-rsc-arch:Architecture", "ms-rsc-str:Structure" }, stacks.Select(s => $"{s.Id}:{s.DisplayName}"));

                var storage = new ModelsMappingStorage(session.Host);
                var mapping = new ModelsMappingService(storage, host, session.BimApi, session.AppSettings);
                var synchronization = new ModelsSynchronizationService(mapping, host, session.BimApi, session.AppSettings);
                var states = new List<ModelsSynchronizationState>();
                synchronization.SynchronizationStateChanged += args => states.Add(args.SynchronizationState);
                // Runs before anything is saved, so the storage holds no mapping for the project
                // yet.
                await synchronization.Synchronize();

                // There is one row per host model. Attaching a stack to a row turns its status
                // from NotSet to Mapped, as the next assertions show.
                var rows = host.GetModels(true).Select(m => new MappingViewModel { NavisworksModelId = m.Guid }).ToList();
                rows[0].CalvarixStackViewModel = new MappingStackViewModel(stacks[0].Id, stacks[0].DisplayName);
                Assert.Equal(MappingStatus.Mapped, rows[0].MappingStatus);
                Assert.Equal(MappingStatus.NotSet, rows[1].MappingStatus);
                await Save(storage, session, rows);
                await synchronization.Synchronize();

                // Only the architecture stack is associated now, because only that row was Mapped
                // when saved.
                Assert.Equal(new[] { "ms-rsc-arch" },
                    (await new ModelsAssociationService(storage, host, session.BimApi).GetAssociatedModelsAsync(ServerSession.ProjectId, false)).Select(m => m.Id));

                rows[1].CalvarixStackViewModel = new MappingStackViewModel(stacks[1].Id, stacks[1].DisplayName);
                await Save(storage, session, rows);
                await synchronization.Synchronize();

                // The expected states come after three runs: with nothing saved, with one of two
                // models saved, and with both saved.
                Assert.Equal(new List<ModelsSynchronizationState> { ModelsSynchronizationState.Warning, ModelsSynchronizationState.Update, ModelsSynchronizationState.Normal }, states);
                Assert.Equal(new[]
                {
                    new MappingEntry("ms-rsc-arch", ArchitectureModel, MappingStatus.Mapped),
                    new MappingEntry("ms-rsc-str", StructureModel, MappingStatus.Mapped)
                }, await mapping.GetMapping());
            }
        }

        private static Task Save(ModelsMappingStorage storage, ServerSession session, IEnumerable<MappingViewModel> rows)
        {
            // Filtering to Mapped rows first means rows with no chosen stack, whose
            // CalvarixStackViewModel is null, are never read in the Select.
            var entries = rows.Where(r => r.MappingStatus == MappingStatus.Mapped)
                .Select(r => new MappingEntry(r.CalvarixStackViewModel.MappingStack.Id, r.NavisworksModelId, r.MappingStatus))
                .ToList();
            // The state is stored under the API's ResourceServerUri and the project id, the same
            // keys GetMappingState is called with in the next test.
            return storage.Save(session.BimApi.ResourceServerUri, new MappingState(ServerSession.ProjectId, entries));
        }

        [Fact]
        public async Task AMappingStoredUnderTheDataSourceNameMovesToItsUrlOnce()
        {
            using (var session = new ServerSession())
            {
                var file = Path.Combine(_dataHome, "Calvarix", "ModelsMapping-Revit.json");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // The older layout is a dictionary keyed first by the data source name "Local",
                // then by project id, holding one mapped structure model.
                var old = new Dictionary<string, Dictionary<long, MappingState>>
                {
                    ["Local"] = new Dictionary<long, MappingState>
                    {
                        [ServerSession.ProjectId] = new MappingState(ServerSession.ProjectId,
                            new List<MappingEntry> { new MappingEntry("ms-rsc-str", StructureModel, MappingStatus.Mapped) })
                    }
                };
                File.WriteAllText(file, JsonConvert.SerializeObject(old));
                var migrator = new ModelsMappingDataMigrator(session.AppSettings, session.Logger, session.Host);

                await migrator.MigrateStorage();
                var migrated = File.ReadAllText(file);
                // A fixed past write time lets the second run show it left the file untouched:
                // both the time and the content must be unchanged afterwards.
                File.SetLastWriteTimeUtc(file, new DateTime(2020, 1, 1));
                await migrator.MigrateStorage();

                Assert.Equal(new DateTime(2020, 1, 1), File.GetLastWriteTimeUtc(file));
                Assert.Equal(migrated, File.ReadAllText(file));
                // After migration the entry is found under the server URL and no longer under
                // "Local".
                var state = await new ModelsMappingStorage(session.Host).GetMappingState(session.BimApi.ResourceServerUri, ServerSession.ProjectId);
                Assert.Equal(new[] { new MappingEntry("ms-rsc-str", StructureModel, MappingStatus.Mapped) }, state.MappingEntries);
                Assert.Null(await new ModelsMappingStorage(session.Host).GetMappingState("Local", ServerSession.ProjectId));
            }
        }
    }
}
