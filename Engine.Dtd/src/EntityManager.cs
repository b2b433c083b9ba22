using System;
using Engine.Dtd.Schema;

namespace Engine.Dtd
{
    /// <summary>
    /// Keeps the stack of the entities an <see cref="EntityReader"/> reads.
    /// </summary>
    static class EntityManager
    {
        /// <summary>
        /// Makes the specified entity the current one of the reader. The next character read is its first one.
        /// </summary>
        /// <param name="reader">An entity reader.</param>
        /// <param name="entity">An entity which should be read.</param>
        public static void PushEntity(EntityReader reader, Entity entity)
        {
            Guard.ArgumentNotNull(reader, "reader");
            Guard.ArgumentNotNull(entity, "entity");

            entity.Parent = reader.Entity;
            reader.Entity = entity;
        }

        /// <summary>
        /// Makes the literal of an entity the current text of the reader and moves to its first character.
        /// </summary>
        /// <param name="reader">An entity reader.</param>
        /// <param name="name">The name of the entity.</param>
        /// <param name="literal">The literal of the entity.</param>
        public static void PushEntity(EntityReader reader, String name, String literal)
        {
            PushEntity(reader, new Entity(name, literal));
            reader.ReadChar();
        }

        /// <summary>
        /// Closes the current entity of the reader and returns to the entity that referred to it.
        /// Popping the outermost entity sets <see cref="EntityReader.EndOfFile"/>.
        /// </summary>
        /// <param name="reader">An entity reader.</param>
        /// <exception cref="DtdException">The reader is already at the end of the outermost entity.</exception>
        public static void PopEntity(EntityReader reader)
        {
            Guard.ArgumentNotNull(reader, "reader");

            Entity entity = reader.Entity;
            if(entity.Parent == null)
            {
                if(reader.EndOfFile)
                    throw new DtdException("Unexpected end of file.", reader.Context());
                reader.EndOfFile = true;
                return;
            }

            entity.Close();
            reader.Entity = entity.Parent;
        }
    }
}
