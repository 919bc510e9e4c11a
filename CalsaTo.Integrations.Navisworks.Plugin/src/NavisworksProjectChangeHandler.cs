using Autodesk.Windows;
using CalsaTo.Integrations.Common.UI;
using Prism.Ioc;
using System.Linq;
using System.Threading.Tasks;

namespace CalsaTo.Integrations.Navisworks.Plugin
{
	public class NavisworksProjectChangeHandler : AbstractProjectChangeHandler
	{
		private readonly CalsaToRibbonCommandHandler _commandHandler;

		public NavisworksProjectChangeHandler(IContainerProvider сontainerProvider, CalsaToRibbonCommandHandler commandHandler) : base(сontainerProvider)
		{
			_commandHandler = commandHandler;
		}

		protected override void SetRibbonPanelVisibility()
		{
			// First throws if no ribbon tab id contains the tab id, so this assumes the ribbon tab
			// is already created.
			var calvarixTab = ComponentManager.Ribbon.Tabs.First(x => x.Id.Contains(Constants.CalsaToConstants.CalvarixTabId));

			var userIsAuthenticated = _bimApiService.UserHasAuthenticated;
			foreach (var panel in calvarixTab.Panels)
			{
				// Panel should be visible when user is authenticated or when it is a help panel, as it is the only panel which contains Log Out (`Connect`) button
				panel.IsVisible = userIsAuthenticated || panel.Source.Id == Constants.CalsaToConstants.SourceAbout;
			}
		}

		protected override void HidePanels()
		{
			_commandHandler.SetPanelsVisibility(false);
		}

		protected override void SetPanelsToLoadingState()
		{
			_commandHandler.SetPanelsToBeLoadingState();
		}

		protected override void SetPanelsToLoadedState()
		{
			_commandHandler.SetPanelsToBeLoadedState();
		}

		protected override Task UpdateHostAppSpecificData()
		{
			// Run all updates simultaneously, which will speed ribbon updating for users with a lot of issues.
			var task1 = _commandHandler.TryRefreshPublishClashesControl();
			var task2 = _commandHandler.SynchronizeModelMapping();
			return Task.WhenAll(task1, task2);
		}
	}
}
