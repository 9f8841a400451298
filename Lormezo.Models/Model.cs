/*
 * Holds a loaded model's immutable data, meaning its nodes, scenes, meshes, materials, skins and
 * animations, and owns a list of disposable resources. Disposing the model releases those
 * resources in reverse order through ResourceScope, and only the first call does this.
 */
using System.Collections.Immutable;

namespace Lormezo.Models;

public sealed class Model : IDisposable
{
    /// <summary>
    /// Resources this model owns; they are released only when the model is disposed.
    /// </summary>
    private readonly ImmutableArray<IDisposable> _resources;
    private bool _disposed;

    internal Model(
        ImmutableArray<ModelNode> nodes,
        ImmutableArray<int> parentFirstOrder,
        ImmutableArray<ModelScene> scenes,
        int? defaultScene,
        ImmutableArray<ModelMesh> meshes,
        ImmutableArray<ModelMaterial> materials,
        ImmutableArray<ModelSkin> skins,
        ImmutableArray<ModelAnimation> animations,
        ImmutableArray<IDisposable> resources)
    {
        Nodes = nodes;
        ParentFirstOrder = parentFirstOrder;
        Scenes = scenes;
        DefaultScene = defaultScene;

        Meshes = meshes;
        Materials = materials;
        Skins = skins;
        Animations = animations;
        _resources = resources;
    }

    public ImmutableArray<ModelNode> Nodes { get; }
    public ImmutableArray<ModelScene> Scenes { get; }
    public int? DefaultScene { get; }
    public ImmutableArray<ModelMesh> Meshes { get; }
    public ImmutableArray<ModelMaterial> Materials { get; }
    public ImmutableArray<ModelSkin> Skins { get; }
    public ImmutableArray<ModelAnimation> Animations { get; }
    internal ImmutableArray<int> ParentFirstOrder { get; }

    public void Dispose()
    {
        if (_disposed)
            return;

        // The flag is set before releasing anything, so a second Dispose call returns at once and
        // never releases the resources twice.
        _disposed = true;
        ResourceScope.DisposeInReverse(_resources);
    }
}
