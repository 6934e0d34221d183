/// <summary>
/// Stores a grid of strings sized by Init, which must run before SetLine. Get returns an empty
/// string when a row or column index is at or past its bound.
/// </summary>
public class CsvSplitLines
{
    private string[,] lineData;
    public int column;
    public int row;

    public string Get(int _row, int _column)
    {
        if (_row < row && _column < column)
        {
            return lineData[_row, _column];
        }
        return string.Empty;
    }

    public void Init(int _row, int _column)
    {
        row = _row;
        column = _column;
        lineData = new string[row, column];
    }

    public void SetLine(int index, string[] line)
    {
        for (int i = 0; i < line.Length; i++)
        {
            lineData[index, i] = line[i];
        }
    }
}
