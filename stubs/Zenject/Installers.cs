// Stand-in for Zenject (Extenject): installers — Installer<..., TDerived>.Install(container, args) makes the installer through
// the container (the arguments go to its constructor or [Inject] members) and calls InstallBindings; MonoInstaller and
// ScriptableObjectInstaller are installed by their context.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public interface IInstaller
    {
        void InstallBindings();
    }

    public abstract class InstallerBase : IInstaller
    {
        [Inject] private DiContainer container;
        protected DiContainer Container => container;
        public abstract void InstallBindings();

        internal static void Install<TDerived>(DiContainer container, params TypeValuePair[] args) where TDerived : InstallerBase =>
            ((TDerived)container.InstantiateExplicit(typeof(TDerived), new List<TypeValuePair>(args))).InstallBindings();
    }

    public abstract class Installer : InstallerBase { }

    public abstract class Installer<TDerived> : Installer where TDerived : Installer<TDerived>
    {
        public static void Install(DiContainer container) => Install<TDerived>(container);
    }

    public abstract class Installer<TParam1, TDerived> : Installer where TDerived : Installer<TParam1, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1) => Install<TDerived>(container, new TypeValuePair(typeof(TParam1), p1));
    }

    public abstract class Installer<TParam1, TParam2, TDerived> : Installer where TDerived : Installer<TParam1, TParam2, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1, TParam2 p2) =>
            Install<TDerived>(container, new TypeValuePair(typeof(TParam1), p1), new TypeValuePair(typeof(TParam2), p2));
    }

    public abstract class Installer<TParam1, TParam2, TParam3, TDerived> : Installer where TDerived : Installer<TParam1, TParam2, TParam3, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1, TParam2 p2, TParam3 p3) =>
            Install<TDerived>(container, new TypeValuePair(typeof(TParam1), p1), new TypeValuePair(typeof(TParam2), p2), new TypeValuePair(typeof(TParam3), p3));
    }

    public abstract class Installer<TParam1, TParam2, TParam3, TParam4, TDerived> : Installer where TDerived : Installer<TParam1, TParam2, TParam3, TParam4, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4) =>
            Install<TDerived>(container, new TypeValuePair(typeof(TParam1), p1), new TypeValuePair(typeof(TParam2), p2), new TypeValuePair(typeof(TParam3), p3),
                new TypeValuePair(typeof(TParam4), p4));
    }

    public abstract class Installer<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TDerived> : Installer
        where TDerived : Installer<TParam1, TParam2, TParam3, TParam4, TParam5, TParam6, TDerived>
    {
        public static void Install(DiContainer container, TParam1 p1, TParam2 p2, TParam3 p3, TParam4 p4, TParam5 p5, TParam6 p6) =>
            Install<TDerived>(container, new TypeValuePair(typeof(TParam1), p1), new TypeValuePair(typeof(TParam2), p2), new TypeValuePair(typeof(TParam3), p3),
                new TypeValuePair(typeof(TParam4), p4), new TypeValuePair(typeof(TParam5), p5), new TypeValuePair(typeof(TParam6), p6));
    }

    /// <summary>An installer on a GameObject, installed by the context whose list holds it (or on whose object it sits).</summary>
    public class MonoInstaller : MonoBehaviour, IInstaller
    {
        [Inject] private DiContainer container;
        protected DiContainer Container => container;
        public virtual void InstallBindings() => throw new System.NotImplementedException($"{GetType()} has no InstallBindings");
        public virtual void Start() { }
    }

    /// <summary>
    /// Empty here, whereas Zenject's generic MonoInstaller adds static InstallFromResource methods
    /// that load a prefab and install it.
    /// </summary>
    public class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived> { }

    /// <summary>An installer kept as an asset, installed by the context whose list holds it.</summary>
    public class ScriptableObjectInstaller : ScriptableObject, IInstaller
    {
        /// <summary>
        /// Unlike Zenject's, this installer has no protected Container property, so a subclass
        /// cannot reach the injected container.
        /// </summary>
        [Inject] private DiContainer container;
        public virtual void InstallBindings() => throw new System.NotImplementedException($"{GetType()} has no InstallBindings");
    }

    /// <summary>
    /// Empty here, whereas Zenject's version adds static InstallFromResource methods that load the
    /// asset from Resources and install it.
    /// </summary>
    public class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller where TDerived : ScriptableObjectInstaller<TDerived> { }
}
