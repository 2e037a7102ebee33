/*
 * Keeps one month's income and expense totals per BalanceRecordType. The constructor and
 * Deserialize both make sure every enum value has an entry, so lookups do not miss. Serialization
 * writes only the values, each section led by its count, and reading maps the i-th value to enum
 * number i.
 */
using java.util;
using java.io;
using bririlin.unity.util;
using game;

namespace game {

    /// <summary>
    /// 会社収支
    /// </summary>
    public class BalanceRecord {
        /** 月の収入 */
        public System.Collections.Generic.Dictionary<BalanceRecordType, long> incomes_;
        /** 月の支出 */
        public System.Collections.Generic.Dictionary<BalanceRecordType, long> expenses_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public BalanceRecord() {
            this.incomes_ = new System.Collections.Generic.Dictionary<BalanceRecordType, long>();
            this.expenses_ = new System.Collections.Generic.Dictionary<BalanceRecordType, long>();
            // Every enum value starts at 0 in both maps, so callers can read or add to any type
            // without checking for the key first.
            var types = System.Enum.GetValues(typeof(BalanceRecordType));
            foreach (BalanceRecordType type in types) {
                incomes_.Add(type, 0);
                expenses_.Add(type, 0);
            }
        }

        /// <summary>
        /// オブジェクトを出力ストリームにシリアライズ形式で出力する。
        /// </summary>
        /// <param name="stream">書き込み先のストリーム</param>
        public void Serialize(OutputStream stream) {
            // Keys are not written, so the reader treats the value at position i as
            // (BalanceRecordType)i.
            StreamUtil.WriteInt(stream, incomes_.Count);
            foreach (var pair in incomes_) {
                StreamUtil.WriteLong(stream, pair.Value);
            }
            StreamUtil.WriteInt(stream, expenses_.Count);
            foreach (var pair in expenses_) {
                StreamUtil.WriteLong(stream, pair.Value);
            }
        }

        /// <summary>
        /// オブジェクトを入力ストリームからデシリアライズする。
        /// </summary>
        /// <param name="stream">読み込み先のストリーム</param>
        public void Deserialize(InputStream stream) {
            // New dictionaries replace the old ones instead of clearing them, so code still
            // holding the old maps keeps their old values.
            incomes_ = new System.Collections.Generic.Dictionary<BalanceRecordType, long>();
            int count = StreamUtil.ReadInt(stream);
            for (int i = 0; i < count; i++) {
                long val = StreamUtil.ReadLong(stream);
                // Each key is the read position cast to BalanceRecordType. Enum values missing
                // from an older save get a zero entry below.
                incomes_.Add((BalanceRecordType)i, val);
            }
            expenses_ = new System.Collections.Generic.Dictionary<BalanceRecordType, long>();
            count = StreamUtil.ReadInt(stream);
            for (int i = 0; i < count; i++) {
                long val = StreamUtil.ReadLong(stream);
                expenses_.Add((BalanceRecordType)i, val);
            }
            // TryAdd keeps values that were read and only fills types the stream did not cover.
            // For example, a stream with three entries per map gives zeros for types 3 and above.
            foreach (BalanceRecordType type in System.Enum.GetValues(typeof(BalanceRecordType))) {
                incomes_.TryAdd(type, 0);
                expenses_.TryAdd(type, 0);
            }
        }
    }

}
