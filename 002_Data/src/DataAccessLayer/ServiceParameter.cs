using System;
using System.Data;
using System.Runtime.Serialization;
namespace RenlaRa.DataAccessLayer
{
    /// <summary>
    /// Summary description for ServiceParameter.
    /// </summary>
    [DataContract]
    public class ServiceParameter :
                                  IDbDataParameter
    {
        private byte precision;
        /// <summary>Gets or sets the precision</summary>
        [DataMember]
        public byte Precision
        {
            get { return precision; }
            set { precision = value; }
        }
        private byte scale;
        /// <summary>Gets or sets the scale</summary>
        [DataMember]
        public byte Scale
        {
            get { return scale; }
            set { scale = value; }
        }
        private int size;
        /// <summary>Gets or sets the size of the parameter</summary>
        [DataMember]
        public int Size
        {
            get { return size; }
            set { size = value; }
        }
        private ParameterDirection direction = ParameterDirection.Input;
        /// <summary>Gets or sets the direction of the parameter. If not set, 
        /// the default is set to <see cref="ParameterDirection.Input"/>
        /// </summary>
        [DataMember]
        public ParameterDirection Direction
        {
            get { return direction; }
            set { direction = value; }
        }
        /// <summary>
        /// String is the type used when none is given, including through the parameterless
        /// constructor.
        /// </summary>
        private DbType dbType = DbType.String;
        /// <summary>Gets or sets the <see cref="DbType"/> of the parameter</summary>
        [DataMember]
        public DbType DbType
        {
            get { return dbType; }
            set { dbType = value; }
        }
        /// <summary>
        /// Value starts as null, not DBNull. IsNullable is stored separately and is not applied to
        /// it here.
        /// </summary>
        private object val = null;
        /// <summary>Gets or sets the value of the parameter</summary>
        [DataMember]
        public object Value
        {
            get { return val; }
            set { val = value; }
        }
        private bool isNullable = false;
        /// <summary>Gets or sets a value that enable the parameter to use a DBNull value</summary>
        [DataMember]
        public bool IsNullable
        {
            get { return isNullable; }
            set { isNullable = value; }
        }
        /// <summary>
        /// Current is the default, so values are taken from the current row version unless Original
        /// is set.
        /// </summary>
        private DataRowVersion sourceVersion = DataRowVersion.Current;
        /// <summary>
        /// Gets or sets the DataRowVersion to use when you load Value.
        ///</summary>
        [DataMember]
        public DataRowVersion SourceVersion
        {
            get { return sourceVersion; }
            set { sourceVersion = value; }
        }
        private string parameterName = string.Empty;
        /// <summary>Gets or sets the parameter name</summary>
        [DataMember]
        public string ParameterName
        {
            get { return parameterName; }
            set { parameterName = value; }
        }
        private string sourceColumn = string.Empty;
        /// <summary>Gets or sets the name of the source column that is mapped to the System.Data.DataSet and used for loading or returning Value. </summary>
        [DataMember]
        public string SourceColumn
        {
            get { return sourceColumn; }
            set { sourceColumn = value; }
        }

        /// <summary>
        /// Only name and type are set here. The rest keep their defaults: Input direction, Current
        /// source version, not nullable, empty source column, and zero size, precision and scale.
        /// </summary>
        public ServiceParameter(string name, DbType dbType)
        {
            this.parameterName = name;
            this.dbType = dbType;
        }
        /// <summary>
        /// Every field is a data member, so a parameter built this way and filled through its
        /// properties carries all its settings across the service boundary.
        /// </summary>
        public ServiceParameter() { }

    }
}
