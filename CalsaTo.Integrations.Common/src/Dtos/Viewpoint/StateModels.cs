namespace CalsaTo.Integrations.Common.Dtos.Viewpoint
{
    public class StateModels
    {
        public StateModel VisibilityModel { get; set; }

        public StateModel SelectionModel { get; set; }

        public StateModel TransparencyModel { get; set; }

        public StateModel WireframeModel { get; set; }

        public bool? SpacesVisible { get; set; }

        /// <summary>
        /// The colour (0x00RRGGBB) of every element outside the colour groups.
        /// </summary>
        public uint? DefaultColor { get; set; }
    }
}
