/*
 * Declares a registry of named dependencies, where each name can be a string or an enum value.
 * Created registers a dependency's system reference, optionally with a configuration name;
 * SignalUp and SignalDown signal its state; QuerySystemReference looks it up. Subscribe takes an
 * IDependency, a client reference and a list of names, and returns a subscription reference for
 * Unsubscribe. IDependency_Created receives a dictionary mapping each dependency name to its
 * system reference.
 */
using System;
using System.Collections.Generic;

namespace Cynotor.Ng.DependencyV2
{
	public interface Dependency
	{
		void Created(string dependencyName, object systemRefOfDependency, string configurationName = "");
		void Created(System.Enum dependencyName, object systemRefOfDependency, string configurationName = "");
		void SignalUp(string dependencyName);
		void SignalUp(System.Enum dependencyName);
		void SignalDown(string dependencyName);
		void SignalDown(System.Enum dependencyName);
		void UserEnforcedDown(bool down);
		void Subscribe(IDependency interfaceDependency, object clientReference, out object systemReferenceSubscription, params string[] dependencies);
		void Subscribe(IDependency interfaceDependency, object clientReference, out object systemReferenceSubscription, params System.Enum[] dependencies);
		void Unsubscribe(object systemReferenceSubscription);
		object QuerySystemReference(string dependencyName);
		object QuerySystemReference(System.Enum dependencyName);
	}
	public interface IDependency
	{
		void IDependency_Created(object systemReferenceDependency, object clientReference, Dictionary<string, object> dependenciesAndSystemReferences);
		void IDependency_Up(object systemReferenceDependency, object clientReference);
		void IDependency_Down(object systemReferenceDependency, object clientReference);
	}
}
