/*
 * Plain data holder: a slide id with lower and upper percent bounds.
 */
namespace GarsaZa.Misc
{
    public class SlideModel
    {
        public int LowerBoundPercent { get; set; }

        public int UpperBoundPercent { get; set; }

        public int SlideId { get; set; }
    }
}
