/*
 * Document fields of a model stack: number, title, discipline and revision.
 */
namespace CalsaTo.Integrations.Common.Models
{
    public class ModelStackDocumentMetadata
    {
        public string DocumentNumber { get; set; }
        public string Title { get; set; }
        public string Discipline { get; set; }
        public string Revision { get; set; }
    }
}
