using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace SLGSM.Common.ViewModels.Base
{
    /// <summary>
    /// Базовый класс моделей: уведомления об изменениях, ошибки проверки, загрузка/сохранение в XML
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        /// <summary>
        /// Ошибки по именам свойств
        /// </summary>
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// Есть ошибки проверки
        /// </summary>
        public bool HasErrors
        {
            get { return _errors.Count > 0; }
        }

        /// <summary>
        /// Ошибки свойства (все ошибки при пустом имени)
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            if (String.IsNullOrEmpty(propertyName))
            {
                return _errors.Values.SelectMany(e => e).ToList();
            }
            List<string> errors;
            return _errors.TryGetValue(propertyName, out errors) ? errors : null;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Добавить ошибку свойства
        /// </summary>
        protected void AddError(string propertyName, string error)
        {
            List<string> errors;
            if (!_errors.TryGetValue(propertyName, out errors))
            {
                errors = new List<string>();
                _errors.Add(propertyName, errors);
            }
            errors.Add(error);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Удалить ошибки свойства
        /// </summary>
        protected void ClearErrors(string propertyName)
        {
            if (_errors.Remove(propertyName))
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Загрузка с XML
        /// </summary>
        public abstract void Load(XElement customElement);

        /// <summary>
        /// Сохранение в XML
        /// </summary>
        public abstract void Save(XElement customElement);

        /// <summary>
        /// Проверка значений
        /// </summary>
        public abstract void ValidateProperties();
    }
}
