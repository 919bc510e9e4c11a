/*
 * Uploads an exported IFC file as a new model stack revision and shares a revision with chosen
 * users, in both cases by passing the call to the BIM API service.
 */
using System.Threading;
using System.Threading.Tasks;
using CalsaTo.Integrations.Common;
using CalsaTo.Integrations.Common.Dtos;
using CalsaTo.Integrations.Revit.UI.DTOs;

namespace CalsaTo.Integrations.Revit.UI.ModelStack
{
    public class IFCUploader
    {
        private IBimApiService bimClient;

        public IFCUploader(IBimApiService bimClient)
        {
            this.bimClient = bimClient;
        }

        /// <summary>
        /// Returns the service's task without waiting, so the caller decides how to await it and
        /// handles its exceptions.
        /// </summary>
        public Task<ModelRevision> Upload(string ifcPathname, ModelStackIdentifier modelStackIdentifier, bool projectWide,CancellationToken cancellationToken, System.EventHandler<ProgressEventArgs> progressListener)
        {
            return bimClient.SubmitModelRevision(modelStackIdentifier.ProjectId, modelStackIdentifier.ModelStackId, ifcPathname, projectWide, cancellationToken, progressListener);
        }

        /// <summary>
        /// Reads the project and stack ids from DestinationStack, so that value must not be null;
        /// SharedUsers is passed on as given.
        /// </summary>
        public void SetVisibility(ModelRevisionUploadParameters uploadParameters, string modelRevisionId)
        {
            // The share call is not cancellable; it is waited on so that a failure reaches the caller.
            bimClient.ShareModelRevisionWithUsers(uploadParameters.DestinationStack.ProjectId, uploadParameters.DestinationStack.ModelStackId, modelRevisionId, uploadParameters.SharedUsers, CancellationToken.None).GetAwaiter().GetResult();
        }
    }
}
