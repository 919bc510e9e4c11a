namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    /// <summary>
    /// The state every element has unless its guid is listed in the matching batch.
    /// </summary>
    public class StateModel
    {
        public bool? DefaultValue { get; set; }
    }
}
