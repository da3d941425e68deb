using QuabeRex.Utils;

namespace LevelEditor
{
    /// <summary>
    /// One cell of the level editor's grid model: its place and its saved cell data, which the
    /// cell's view reads its properties from and writes them back to.
    /// </summary>
    public class LECellModel
    {
        private int _row;

        private int _col;

        private MTJSONObject _data;

        public int row
        {
            get { return _row; }
        }

        public int col
        {
            get { return _col; }
        }

        public MTJSONObject data
        {
            get { return _data; }
        }

        /// <summary>A cell without data starts empty.</summary>
        public void Init(int row, int col, MTJSONObject data)
        {
            _row = row;
            _col = col;
            _data = data != null ? data : MTJSONObject.CreateDict();
        }
    }
}
