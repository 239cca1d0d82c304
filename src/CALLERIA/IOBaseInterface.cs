namespace CALLERIA
{
    /// <summary>
    /// One digital input or output bit on a card; Port names the board and the bit.
    /// </summary>
    internal abstract class IOBaseInterface
    {
        public abstract bool Initial(string Port);

        public abstract bool GetState();

        public abstract bool On();

        public abstract bool Off();

        public abstract void Dispose();
    }
}
