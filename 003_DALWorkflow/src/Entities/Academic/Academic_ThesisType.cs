/*
 * Lookup row for a thesis type: integer code, Name, Arabic_Name and an Audit object from
 * BasicData.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ThesisType
    {
        public int ThesisTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public Audit Audit { get; set; }
    }
}
