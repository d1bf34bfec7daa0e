/*
 * Empty class in the Cynotor.Vccb namespace with no members.
 */
namespace Cynotor.Vccb
{
    public class Vtp
    {
    }
}
