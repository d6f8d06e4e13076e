namespace DALTATO.ArchitectureBase.IRepositories
{
    /// <summary>
    /// The write side every domain repository stages on its context; the caller commits.
    /// </summary>
    public interface IDomainRepository<T>
    {
        void Add(T entity);
        void Edit(T entity);
        void Remove(T entity);
    }
}
