/*
 * Describes Navisworks as the host application for the shared integration layer, reporting its
 * names, whether the active document has models loaded, and whether Clash Detective is reachable.
 */
using System;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Enums;
using CalsaTo.Integrations.Common.UI.Properties;
using Autodesk.Navisworks.Api;
using DocumentExtensions = Autodesk.Navisworks.Api.Clash.DocumentExtensions;

namespace CalsaTo.Integrations.Navisworks.UI
{
	public class NavisworksHostApplicationService : AbstractHostApplicationService
	{
		public override string HostApplicationShortName => Resources.HOST_APP_SHORT_NAME_NAVISWORKS;
		public override string HostApplicationTechnicalName => "Navisworks";

		public NavisworksHostApplicationService(string version) : base(HostApplication.Navisworks, version)
		{
		}

		/// <summary>
		/// Throws when there is no active document; otherwise a non-null first model means at least
		/// one model is loaded.
		/// </summary>
		public override bool HasOpenModels()
		{
			Document activeDocument = Application.ActiveDocument;
			if (activeDocument is null)
			{
				throw new InvalidOperationException("Something went wrong. Document should be non-null");
			}
			return activeDocument.Models.First != null;
		}

		/// <summary>
		/// A non-null clash object from the active document is taken to mean the Clash Detective
		/// API is available.
		/// </summary>
		public bool IsClashDetectiveApiAvailable()
		{
			return DocumentExtensions.GetClash(Application.ActiveDocument) is not null;
		}
	}
}
