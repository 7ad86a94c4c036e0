/*
 * Converts domain entities to DTOs and DTOs back to entities through extension methods, each call
 * taking a fresh ITypeAdapter from TypeAdapterFactory. Each method first rejects one mode:
 * entity-to-DTO refuses ManualBidirectional, DTO-to-entity refuses ManualUnidirectional. The list
 * overloads reuse one adapter for every element.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using VallaLio.Seed.NLayer.Domain;
using VallaLio.Seed.Adapter;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using VallaLio.Seed.NLayer.Resources.Application;
using System.Data.Common;

namespace VallaLio.Seed.NLayer.Application
{
    public static class ProjectionsExtensionMethods
    {
        public static TProjection ToDto<TProjection>(this EntityBase item, AdaptMode adaptMode = AdaptMode.Automatic) where TProjection : EntityDtoBase, new()
        {
            // The check runs before the factory call, so a refused mode throws a plain Exception,
            // with the mode name formatted into the resource message, without creating an adapter.
            if (adaptMode == AdaptMode.ManualBidirectional) { throw new Exception(string.Format(Messages.exception_AdapterModeNotApplicable, adaptMode.ToString())); }
            ITypeAdapter typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            return typeAdapter.Adapt<TProjection>(item, adaptMode);
        }

        public static List<TEntityDto> ToDto<TEntityDto>(this IEnumerable<EntityBase> items, AdaptMode adaptMode = AdaptMode.Automatic) where TEntityDto : EntityDtoBase, new()
        {
            if (adaptMode == AdaptMode.ManualBidirectional) { throw new Exception(string.Format(Messages.exception_AdapterModeNotApplicable, adaptMode.ToString())); }
            ITypeAdapter typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            // ToList adapts every element at once rather than lazily. An empty sequence gives an
            // empty list, a failing element throws here, and a null sequence makes Select throw
            // ArgumentNullException.
            return items.Select(entity => typeAdapter.Adapt<TEntityDto>(entity, adaptMode)).ToList();
        }
        
        public static TEntity ToEntity<TEntity>(this EntityDtoBase item,AdaptMode adaptMode = AdaptMode.Automatic) where TEntity : EntityBase, new()
        {
            // This mirrors the DTO check, but here ManualUnidirectional is the refused mode.
            if (adaptMode == AdaptMode.ManualUnidirectional) { throw new Exception(string.Format(Messages.exception_AdapterModeNotApplicable, adaptMode.ToString())); }
            ITypeAdapter typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            return typeAdapter.Adapt<TEntity>(item, adaptMode);
        }

        public static List<TEntity> ToEntity<TEntity>(this IEnumerable<EntityDtoBase> items ,AdaptMode adaptMode = AdaptMode.Automatic) where TEntity : EntityBase, new()
        {
            if (adaptMode == AdaptMode.ManualUnidirectional) { throw new Exception(string.Format(Messages.exception_AdapterModeNotApplicable, adaptMode.ToString())); }
            ITypeAdapter typeAdapter = TypeAdapterFactory.CreateTypeAdapter();
            // Like the DTO list overload, this adapts eagerly with one shared adapter, so the
            // returned list is complete once the call returns.
            return items.Select(dto => typeAdapter.Adapt<TEntity>(dto, adaptMode)).ToList();
        }


    }
}
