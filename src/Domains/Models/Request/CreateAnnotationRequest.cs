/*
 * Input for a new annotation: its AnnotationId, the annotated text, content and source documents.
 */
namespace Com.Brimedor.Domains.Models.Request;

public class CreateAnnotationRequest
{
    public string AnnotationId { get; set; }

    public string AnnotationText { get; set; }

    public string Content { get; set; }

    public List<DocumentRequest> Sources { get; set; } = [];
}
