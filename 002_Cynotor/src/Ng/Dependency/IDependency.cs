/*
 * Declares the up and down notices for a dependency, each with both references.
 */
namespace Cynotor.Ng.Dependency
{
	public interface IDependency
	{
		void IDependencyUp(object SystemReference, object ClientReference);
		void IDependencyDown(object SystemReference, object ClientReference);
	}
}
