// Stand-in for the store that loads the plug-in: its data layer, kept in SQLite through linq2db.
using LinqToDB;
using LinqToDB.Data;
using Nop.Core;

namespace Nop.Data
{
    public interface IRepository<TEntity> where TEntity : BaseEntity
    {
        IQueryable<TEntity> Table { get; }
        Task<TEntity> GetByIdAsync(int? id);
        Task InsertAsync(TEntity entity);
        Task UpdateAsync(TEntity entity);
        Task DeleteAsync(TEntity entity);
    }

    public interface INopDataProvider
    {
        Task<int> ExecuteNonQueryAsync(string sql);
    }

    public class NopDataConnection : DataConnection, INopDataProvider
    {
        public NopDataConnection(string connectionString)
            : base(new DataOptions().UseSQLite(connectionString, LinqToDB.DataProvider.SQLite.SQLiteProvider.Microsoft)) { }

        public Task<int> ExecuteNonQueryAsync(string sql) => this.ExecuteAsync(sql);
    }

    public class EntityRepository<TEntity> : IRepository<TEntity> where TEntity : BaseEntity
    {
        private readonly NopDataConnection _db;

        public EntityRepository(NopDataConnection db) => _db = db;

        public IQueryable<TEntity> Table => _db.GetTable<TEntity>();

        public async Task<TEntity> GetByIdAsync(int? id) => (await Table.Where(e => e.Id == id).ToListAsync()).FirstOrDefault();

        /// <summary>
        /// This inserts with no null check and raises no entity-inserted event, whereas
        /// nopCommerce's repository throws on a null entity and publishes that event by default.
        /// </summary>
        public async Task InsertAsync(TEntity entity) => entity.Id = await _db.InsertWithInt32IdentityAsync(entity);

        public Task UpdateAsync(TEntity entity) => _db.UpdateAsync(entity);

        public Task DeleteAsync(TEntity entity) => _db.DeleteAsync(entity);
    }

    public static class DataSettingsManager
    {
        public static object BulkCopyManager { get; set; }
    }

    public class StubbedBulkCopyManager { }
}
