/*
 * Tests the dependency-injection ServiceCollection: singleton, factory, transient and
 * constructor-filled registrations, chained aliases, later registrations replacing earlier ones,
 * the OnActivated hook, and UpdateRunner's ordering of IUpdatable singletons.
 */
using Lormezo.Core.Updates;
using Lormezo.DependencyInjection;

namespace Lormezo.Tests;

public class ServiceCollectionTests
{
    private interface IShape;

    private class Shape : IShape;

    private sealed class Circle : Shape;

    /// <summary>
    /// The optional width lets the constructor-filling test check that an unregistered int argument
    /// keeps its default.
    /// </summary>
    private sealed class Canvas(IShape shape, int width = 7)
    {
        public IShape Shape { get; } = shape;
        public int Width { get; } = width;
    }

    /// <summary>
    /// Each step logs its name when updated, so the order test can read the call sequence from the
    /// log.
    /// </summary>
    private sealed class Step(int order, string name, List<string> log) : IUpdatable
    {
        public int UpdateOrder => order;
        public void Update() => log.Add(name);
    }

    [Fact]
    public void ChainedAliasesResolveToOneInstance()
    {
        var services = new ServiceCollection();
        services.AddSingleton<Circle>(_ => new Circle());
        // Aliases chain: IShape leads to Shape, which leads to the Circle singleton.
        services.AddAlias<Shape, Circle>();
        services.AddAlias<IShape, Shape>();
        var provider = services.BuildServiceProvider();

        Assert.Same(provider.GetRequiredService<Circle>(), provider.GetRequiredService<IShape>());
    }

    [Fact]
    public void ActivationSeesEveryCreatedInstanceOnce()
    {
        var services = new ServiceCollection();
        var seen = new List<(object, Type)>();
        services.OnActivated((instance, type) => seen.Add((instance, type)));
        services.AddSingleton<Shape>(_ => new Circle());
        services.AddAlias<IShape, Shape>();
        services.AddTransient<Circle>(_ => new Circle());
        var provider = services.BuildServiceProvider();

        provider.GetRequiredService<IShape>();
        var circle = provider.GetRequiredService<Circle>();

        // The singleton is reported once, under its registered type Shape rather than the IShape
        // alias; the third lookup reuses it and adds no entry.
        Assert.Equal([(provider.GetRequiredService<Shape>(), typeof(Shape)), (circle, typeof(Circle))], seen);
    }

    [Fact]
    public void LaterRegistrationWins()
    {
        var services = new ServiceCollection();
        services.AddSingleton<IShape>(new Shape());
        var circle = new Circle();
        // This second IShape registration replaces the first.
        services.AddSingleton<IShape>(circle);

        Assert.Same(circle, services.BuildServiceProvider().GetRequiredService<IShape>());
    }

    [Fact]
    public void TransientIsFreshOnEveryRequest()
    {
        var services = new ServiceCollection();
        services.AddTransient<Shape>(_ => new Shape());
        var provider = services.BuildServiceProvider();

        Assert.NotSame(provider.GetRequiredService<Shape>(), provider.GetRequiredService<Shape>());
    }

    [Fact]
    public void NoFactoryFormFillsConstructorArguments()
    {
        var services = new ServiceCollection();
        // Circle is registered only under IShape, so asking for Shape later throws.
        services.AddSingleton<IShape, Circle>();
        services.AddSingleton<Canvas>();
        var provider = services.BuildServiceProvider();

        var canvas = provider.GetRequiredService<Canvas>();
        Assert.Same(provider.GetRequiredService<IShape>(), canvas.Shape);
        Assert.Equal(7, canvas.Width);
        Assert.Throws<InvalidOperationException>(() => provider.GetRequiredService<Shape>());
    }

    [Fact]
    public void UpdatablesRunByOrderThenActivation()
    {
        var services = new ServiceCollection();
        var log = new List<string>();
        UpdateRunner.AddTo(services);
        services.AddSingleton<Step>(_ => new Step(5, "first", log));
        services.AddSingleton<IUpdatable>(_ => new Step(-1, "early", log));
        // The step registered as object is still expected to run, and to run after "first" because
        // both have order 5 and ties go by activation.
        services.AddSingleton<object>(_ => new Step(5, "second", log));
        var provider = services.BuildServiceProvider();

        provider.GetRequiredService<UpdateRunner>().Update();

        Assert.Equal(["early", "first", "second"], log);
    }
}
