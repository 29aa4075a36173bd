/*
 * Wraps a numeric layout code in the Composition enum.
 */
namespace Story
{
	
public class CompositionModel
{
	public CompositionModel.Composition composition;

	public enum Composition
	{
		None           = 0,
		Left           = 1,
		Right          = 2,
		Center         = 3,
		LeftAndRight   = 4,
		LeftCenterAndRight       = 5,
		LeftAndCenterRight       = 6,
		EqualInterval  = 7,
	}

	public CompositionModel(int compostion)
	{
		// The cast does no range check, so an input such as 9 is stored as an unnamed enum value.
		this.composition = (Composition)compostion;
	}

	public static CompositionModel Create(int composition){
		return new CompositionModel(composition);
	}
}

}
