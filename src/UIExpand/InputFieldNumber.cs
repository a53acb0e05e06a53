/*
 * An integer-only input field that keeps its text inside the inclusive range numMin to numMax.
 * Awake sets the content type, shows numMin and hooks EndEdit. EndEdit clamps a parsed value or
 * falls back to numMin when parsing fails: with the defaults, 150 becomes 99 and an empty string
 * becomes 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UIExpand
{
    [AddComponentMenu("UI/InputFieldNumber", 33)]
    [RequireComponent(typeof(RectTransform))]
    [SelectionBase]
    public class InputFieldNumber : InputField
    {
        public int numMin = 1;      //闭区间下限
        public int numMax = 99;     //闭区间上限

        //初始化输入类型为整数
        protected override void Awake()
        {
            base.Awake();
            this.contentType = ContentType.IntegerNumber;
            base.text = numMin.ToString();
            onEndEdit.AddListener(EndEdit);
        }

        //结束编辑时检查合法性
        void EndEdit(string _txt)
        {
            int _number;
            if (int.TryParse(_txt, out _number))
                _number = GetRightNumber(_number);
            else
                _number = numMin;

            base.text = _number.ToString();
        }

        //获取区间临界值
        int GetRightNumber(int _num)
        {
            if (_num < numMin)
                _num = numMin;
            else if (_num > numMax)
                _num = numMax;
            return _num;
        }

        //配合支持与外部的交互
        public void SetNumber(int _num)
        {
            base.text = GetRightNumber(_num).ToString();
        }

        public void SetInterval(int _min, int _max)
        {
            numMin = _min;
            // A max below min collapses to min, so SetInterval(5, 3) gives the range 5 to 5. The
            // text already shown is not clamped again.
            numMax = _max > _min ? _max : _min;
        }
    }
}
