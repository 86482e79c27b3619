/*
 * Looks up level rows in an experience table kept sorted from the highest threshold to the lowest.
 * Both constructors sort descending, the second after converting the master rows, and every query
 * relies on that order: index 0 is the maximum, and the scans stop at the first row at or below
 * the given experience.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.Model.Work {
    /// <summary>
    /// 経験値テーブルからレベル情報を引く
    /// テーブルは経験値の降順で保持する
    /// </summary>
    public class WorkLevelModel : ModelSuite.Model {
        private List<PuzzleEndModel.ExpTableModel> _expMaster;

        public WorkLevelModel(List<PuzzleEndModel.ExpTableModel> expMaster) {
            if (expMaster == null) {
                Debug.LogError("expMaster is null.");
                // On null input, _expMaster is left null.
                return;
            }
            _expMaster = expMaster;
            // Sorts the caller's list in place, so the caller sees the new order too.
            _expMaster.Sort((lhs, rhs) => rhs.exp.CompareTo(lhs.exp));
        }

        public WorkLevelModel(List<MasterModel.ExpTableModel> expMaster) {
            if (expMaster == null) {
                Debug.LogError("expMaster is null.");
                return;
            }
            _expMaster = new List<PuzzleEndModel.ExpTableModel>();
            foreach (MasterModel.ExpTableModel table in expMaster) {
                _expMaster.Add(new PuzzleEndModel.ExpTableModel(table));
            }
            _expMaster.Sort((lhs, rhs) => rhs.exp.CompareTo(lhs.exp));
        }

        public bool IsMax(int exp) {
            if (_expMaster.Count > 0 && exp >= _expMaster[0].exp) {
                return true;
            }
            return false;
        }

        public PuzzleEndModel.ExpTableModel GetMaxExpTable() {
            if (_expMaster.Count > 0) {
                return _expMaster[0];
            }
            return null;
        }

        public PuzzleEndModel.ExpTableModel GetCurrentExpTable(int exp) {
            PuzzleEndModel.ExpTableModel current = null;
            foreach (PuzzleEndModel.ExpTableModel table in _expMaster) {
                current = table;
                // With thresholds 300, 100 and 0, exp 150 stops at 100. If exp is below every row,
                // the lowest row is returned. An empty table gives null.
                if (exp >= table.exp) {
                    break;
                }
            }
            return current;
        }

        public PuzzleEndModel.ExpTableModel GetNextExpTable(int exp) {
            PuzzleEndModel.ExpTableModel next = null;
            foreach (PuzzleEndModel.ExpTableModel table in _expMaster) {
                // Keeps the last row above exp, which is the next threshold up. In the example
                // above, exp 150 gives 300, and exp at or over the maximum gives null.
                if (exp >= table.exp) {
                    break;
                }
                next = table;
            }
            return next;
        }
    }
}
