namespace Lormezo.Ecs;

/// <summary>
/// Marks a component struct as a tag: it has no data, so no column. An entity has it or not, and
/// queries filter on it with <c>IWith&lt;...&gt;</c> and <c>IWithout&lt;...&gt;</c>.
/// </summary>
public interface ITag;
