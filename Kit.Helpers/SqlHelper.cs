/*
 * Declares the database command contract: every call takes a RequestParams bundle, and selects
 * return either a plain sequence, a result with page-number metadata or a result with offset
 * metadata.
 */
using Npgsql;
using System.Net.Http.Headers;
using Microsoft.Extensions.Logging;

namespace Kit.Helpers;

#region SqlHelper

public interface ISqlHelper
{
    void ExecuteNonQuery(RequestParams requestParams);
    object ExecuteScalar(RequestParams requestParams);
    TResult ExecuteScalar<TResult>(RequestParams requestParams);
    IEnumerable<TEntity> ExecuteSelectMany<TEntity>(RequestParamsSelect<TEntity> requestParams);
    IEnumerableWithPage<TEntity> ExecuteSelectManyWithPage<TEntity>(RequestParamsSelect<TEntity> requestParams);
    IEnumerableWithOffer<TEntity> ExecuteSelectManyWithOffer<TEntity>(RequestParamsSelect<TEntity> requestParams);
}

/// <summary>
/// Internal enum naming the same three result shapes that the select methods return.
/// </summary>
internal enum SelectType
{
    Default = 0,
    Page = 1,
    Offer = 2
}

#endregion SqlHelper
