/*
 * Declares a class with no state; its only member is a parameterless constructor.
 */
namespace Template.Bullying
{
    public class WebCallData
    {
        public WebCallData() { }
    }
}
