namespace Utility
{
    /// <summary>
    /// A feature of a driver, known by its id
    /// </summary>
    public class Feature
    {
        public Feature(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
