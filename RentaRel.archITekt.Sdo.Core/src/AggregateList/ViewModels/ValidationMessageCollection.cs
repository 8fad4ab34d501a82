/*
 * A collection of validation messages that always presents them sorted by status, highest enum
 * value first, and derives a summary status and text from them. The list is copied at
 * construction, and only InsertMessage adds to it later. Every read (enumeration,
 * ValidationMessages, GroupedValidationMessages and ToString) sorts the list again. Implicit
 * conversions let a single message, a list or null stand where a collection is expected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JetBrains.Annotations;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels
{
    public class ValidationMessageCollection : IEnumerable<ValidationMessage>, INotifyPropertyChanged
    {
        private readonly List<ValidationMessage> _messages;

        /// <summary>
        /// Null for an empty collection rather than a default status; otherwise the status with the
        /// highest underlying enum value.
        /// </summary>
        public ValidationStatus? MaxStatus
        {
            get
            {
                if (!_messages.Any())
                {
                    return null;
                }

                return _messages.Max(i => i.Status);
            }
        }

        /// <summary>
        /// OrderByDescending is stable, so messages with the same status stay in insertion order.
        /// </summary>
        public IEnumerable<ValidationMessage> ValidationMessages 
        => _messages
                .OrderByDescending(vm => vm.Status);

        /// <summary>
        /// Keeps the first message of each status, in descending status order. With two errors and
        /// one warning, it yields the first error and then the warning.
        /// </summary>
        public IEnumerable<ValidationMessage> GroupedValidationMessages
        => ValidationMessages
            .GroupBy(vm => vm.Status, vm => vm)
            .SelectMany(g => g.Take(1));


        public ValidationMessageCollection(params ValidationMessage[] messages) : this(messages.AsEnumerable()) { }

        public ValidationMessageCollection(IEnumerable<ValidationMessage> messages)
        {
            _messages = messages.ToList();
        }

        /// <summary>
        /// Adds to the live list and returns this, so calls can be chained; later reads include the
        /// new message.
        /// </summary>
        public ValidationMessageCollection InsertMessage(ValidationStatus status, string message)
        {
            _messages.Add(new ValidationMessage() { Message = message, Status = status });
            return this;
        }

        public override string ToString() =>
            string.Join(Environment.NewLine, ValidationMessages.Select(vm => $"{StatusToText(vm.Status)}: {vm.Message.Trim()}"));

        IEnumerator IEnumerable.GetEnumerator() => ValidationMessages.GetEnumerator();
        public IEnumerator<ValidationMessage> GetEnumerator() => ValidationMessages.GetEnumerator();

        /// <summary>
        /// Null converts to an empty collection rather than to null.
        /// </summary>
        public static implicit operator ValidationMessageCollection(ValidationMessage singleMessage) =>
            singleMessage == null
                ? new ValidationMessageCollection()
                : new ValidationMessageCollection(singleMessage);

        public static implicit operator ValidationMessageCollection(List<ValidationMessage> messages) => new ValidationMessageCollection(messages ?? Enumerable.Empty<ValidationMessage>());

        /// <summary>
        /// Maps a status to its localized label. A value other than Info, Warning or Error throws
        /// ArgumentException, which ToString passes on.
        /// </summary>
        private static string StatusToText(ValidationStatus status)
        {
            switch (status)
            {
                case ValidationStatus.Info:
                    return Lang.ValidationStatusInfo;
                case ValidationStatus.Warning:
                    return Lang.ValidationStatusWarning;
                case ValidationStatus.Error:
                    return Lang.ValidationStatusError;
                default:
                    throw new ArgumentException($"Unknown validation status {status}");
            }
        }

	    #region INotifyPropertyChanged
	    /// <summary>This member is not required if the fody extension "PropertyChanged.Fody" is installed http://www.nuget.org/packages/PropertyChanged.Fody</summary>

		[field: NonSerialized]
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>Please use PropertyChanged.Fody rather than RaisePropertyChanged because the former weaves property setter when the latter have to added to each setter.</summary>
		[NotifyPropertyChangedInvocator]
		protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs) => PropertyChanged?.Invoke(this, eventArgs);
	    #endregion
    }
}
