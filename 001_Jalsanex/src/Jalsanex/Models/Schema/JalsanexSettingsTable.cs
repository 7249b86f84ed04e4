using NPoco;

namespace Jalsanex.Models.Schema;

/// <summary>
/// One row per Id; ids are supplied by the caller since auto increment is off.
/// </summary>
[TableName("jalsanex_settings")]
[PrimaryKey("Id", AutoIncrement = false)]
public class JalsanexSettingsTable
{
  public required int Id { get; set; }
  
  /// <summary>
  /// -1 is the default before a build is recorded.
  /// </summary>
  public required int Build { get; set; } = -1;
}
