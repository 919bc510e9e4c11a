/*
 * Builds the shared test fixture around CalvarixTestSession. It selects the project and constructs
 * the project data, permission, analytics and error-handling services on top of the session's API,
 * settings, host and logger. By default it also signs Anna in and loads project 1001's common data
 * before any test uses it. Disposing the fixture disposes the underlying test session.
 */
using System;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.ErrorHandling;
using CalsaTo.Integrations.Common.HeapAnalytics;
using CalsaTo.Integrations.Common.Logging;
using CalsaTo.Integrations.Common.OAuth;
using CalsaTo.Integrations.Common.Permissions;
using CalsaTo.Integrations.Common.Services;
using CalsaTo.Integrations.Common.Tests;
using Xunit;

namespace CalsaTo.Integrations.Mvvm.Tests
{
    /// <summary>
    /// A CalvarixTestSession (the server replacement on a free loopback port, the product's settings
    /// pointing at it) with Anna Berger (101, ADMIN of project 1001 "Riverside Clinic") signed in and
    /// that project selected, and the services built the way the bootstrapper wires them.
    /// </summary>
    public sealed class ServerSession : IDisposable
    {
        public const long ProjectId = 1001;
        /// <summary>
        /// User ids on the test server; Anna is the one signed in.
        /// </summary>
        public const long Anna = 101, Marco = 102, Lena = 103;
        /// <summary>
        /// Seeded ids that tests use to fetch a known issue and to filter by an issue set.
        /// </summary>
        public static readonly Guid Issue1 = Guid.Parse("9f2d1c3a-0b4e-4a5f-8c6d-1e2f3a4b5c01");
        public static readonly Guid Issue2 = Guid.Parse("9f2d1c3a-0b4e-4a5f-8c6d-1e2f3a4b5c02");
        public static readonly Guid CoordinationRound1 = Guid.Parse("3b1f6c2e-5a7d-4c11-9e2a-0f4d8a6b7c01");

        private readonly CalvarixTestSession _calvarix;

        public ServerSession(bool signIn = true, HostApplication hostApplication = HostApplication.Revit)
        {
            // Created first because Host, AppSettings, Logger and BimApi pass straight through to
            // it, and the services built next read them.
            _calvarix = new CalvarixTestSession(hostApplication);
            // The project is selected in settings before the services are built and before
            // sign-in.
            AppSettings.SelectedProjectId = ProjectId;
            ProjectData = new CommonProjectDataService(BimApi, Logger);
            Permissions = new PermissionService(ProjectData);
            Analytics = new Analytics(AppSettings, Host, BimApi, Logger);
            ErrorHandling = new ErrorHandingService(Logger, new ExceptionService(Logger));
            if (signIn)
            {
                // A constructor cannot await, so sign-in blocks until it is done. With signIn
                // false no user is signed in and project data is not loaded.
                SignIn().GetAwaiter().GetResult();
            }
        }

        public IHostApplicationService Host => _calvarix.Host;
        public IAppSettings AppSettings => _calvarix.AppSettings;
        public IApplicationLoggingService Logger => _calvarix.Logger;
        public BimApiService BimApi => _calvarix.Api;
        public CommonProjectDataService ProjectData { get; }
        public PermissionService Permissions { get; }
        public Analytics Analytics { get; }
        public ErrorHandingService ErrorHandling { get; }

        public void Dispose() => _calvarix.Dispose();

        private async Task SignIn()
        {
            var authenticator = await _calvarix.SignIn(Anna.ToString(), clientId: "calsato-integrations");
            // Asserting here makes a failed sign-in fail the test during construction, not later
            // in a service call.
            Assert.Equal(AuthenticationResultType.Success, authenticator.AuthenticationResult);
            Assert.NotNull(BimApi.AuthenticatedUser);
            await ProjectData.LoadCommonProjectData(ProjectId);
        }
    }
}
