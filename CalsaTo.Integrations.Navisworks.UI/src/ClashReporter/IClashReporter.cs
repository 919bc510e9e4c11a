/*
 * Reads clash tests, their results and the models on each side of a test. It also selects a result
 * in the host and maps status values to the Navisworks ones.
 */
using Autodesk.Navisworks.Api;
using Model = CalsaTo.Integrations.Navisworks.UI.Clashes.Model;
using System;
using System.Collections.Generic;

namespace CalsaTo.Integrations.Navisworks.UI.ClashReporter
{
    public interface IClashReporter
    {
        List<ClashTestData> GetClashTests();

        List<ClashResultDataBase> GetClashTestResults(Guid testGuid);

        List<Model> GetSelectionAModels(Guid testGuid);

        List<Model> GetSelectionBModels(Guid testGuid);

        /// <summary>
        /// Two overloads select a result: this one takes the host's saved items, the next one takes
        /// their guids.
        /// </summary>
        void SetClashResult(SavedItem clashTest, SavedItem clashResult);

        void SetClashResult(Guid clashTestGuid, Guid clashResultGuid);

        Autodesk.Navisworks.Api.Clash.ClashResultStatus ConvertToNavisworksClashResultStatus(Common.Dtos.Clashes.Enums.ClashResultStatus status);
    }
}
