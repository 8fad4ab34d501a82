/*
 * Declares a date-based finder whose T needs a public parameterless constructor.
 */
using System;
using System.Collections.Generic;

namespace History.DomainModel.IRepositories
{
    public interface IVersionRepository
    {
        IList<T> FindByDate<T>(DateTime a_modificationDate) where T : new();
    }
}
