/*
 * Holds five static Value fields with no initializer, so each starts at its type's default value,
 * and each class has its own field.
 */
namespace SBZCommonUnit {
internal static class ct_data {
public static ct_data_s Value;
} // ct_data

internal static class PZStreamRec {
public static TZStreamRec Value;
}

internal static class static_tree_desc {
public static static_tree_desc_s Value;
} // static_tree_desc

internal static class tree_desc {
public static tree_desc_s Value;
} // tree_desc

internal static class ptr_table {
public static ptr_table_s Value;
} // ptr_table
} // namespace SBZCommonUnit
