/// <summary>
/// Marks the start of a paragraph; Playfield reads its BaseBeats to set the scroll speed.
/// </summary>
public class BreakPara : Break
{
	private GSongParagraph targetParagraph;
	public GSongParagraph TargetParagraph { get { return targetParagraph; } }

	public void SetupWithParagraph(GSongParagraph paragraph)
	{
		targetParagraph = paragraph;
	}
}
