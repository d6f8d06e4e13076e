/*
 * One signature turn code, Main, with the value 1.
 */
namespace DAL.Workflow
{
    public enum TurnInSignature
    {
        Main = 1
    }
}
